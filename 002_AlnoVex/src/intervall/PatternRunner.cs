/*
 * Produces a stream of values that swing up and down between a lower and an upper limit inside
 * minValue..maxValue. Each call to nextstep returns the next value. At each turn the limits are
 * chosen again: at random, moved by one step, or fixed at the ends of the range. reset must be
 * called before the first nextstep, because it sets the -1 markers that make the limits get
 * chosen.
 */
using System;

namespace AlnoVex.intervall
{
    public class PatternRunner
    {
        Random autoRand = new Random();
        /// <summary>
        /// Direction of travel; reset starts it upward.
        /// </summary>
        private bool upWards;
        public int minLimit;
        public int maxLimit;
        public bool minRand;
        public bool maxRand;
        public bool minIncr;
        public bool maxIncrem;
        public int minValue;
        public int maxValue;
        private bool stepUp;
        private bool stepDown;
        /// <summary>
        /// -1 after reset, meaning no value has been returned yet.
        /// </summary>
        private int lastValue;

        public void setRange(int min, int max)
        {
            minValue = min;
            maxValue = max;
        }

        public void setSteps(bool up, bool down)
        {
            stepUp = up;
            stepDown = down;
        }

        public void reset()
        {
            minLimit = -1;
            maxLimit = -1;
            lastValue = -1;
            upWards = true;
        }

        /// <summary>
        /// With range 2..5 and no flags it returns 2,5,2,5; with stepUp and stepDown set it returns
        /// 2,3,4,5,4,3,2,3.
        /// </summary>
        public int nextstep()
        {
            if (minLimit < 0)
            {
                if (minRand)
                {
                    minLimit = getRand(minValue, maxValue);
                }
                else if (minIncr)
                {
                    // An incrementing lower limit starts at maxValue and falls by one on each
                    // downturn.
                    minLimit = maxValue;
                }
                else
                {
                    minLimit = minValue;
                }
            }
            if (maxLimit < 0)
            {
                if (maxRand)
                {

                    maxLimit = getRand(minValue, maxValue);
                }
                else if (maxIncrem)
                {
                    // An incrementing upper limit starts just above the lower limit and rises by
                    // one on each upturn.
                    maxLimit = minLimit + 1;
                }
                else
                {
                    maxLimit = maxValue;
                }
            }
            if (upWards)
            {
                if (lastValue == -1)
                {
                    lastValue = minLimit;
                    return minLimit;
                }
                else if (lastValue < maxLimit)
                {
                    if (stepUp)
                    {
                        ++lastValue;
                        return lastValue;
                    }
                    else
                    {
                        lastValue = maxLimit;
                        return maxLimit;
                    }
                }
                else
                {
                    // we are at max limit, count down:
                    upWards = false;
                    if(minRand)
                    {
                        minLimit = getRand(minValue, maxValue);
                    }
                    else if (minIncr)
                    {
                        // Falls by one step per turn down to minValue, then wraps to maxValue.
                        minLimit = minLimit > minValue ? (minLimit - 1) : maxValue;
                    }
                    else
                    {
                        minLimit = minValue;
                    }
                    // stepDown only decides the first step after the turn; the downward branch
                    // below always moves by one.
                    if (stepDown)
                    {
                        --lastValue;
                        return lastValue;
                    }
                    else
                    {
                        lastValue = minLimit;
                        return minLimit;
                    }
                }
            }
            else
            {
                // While moving down, each call lowers the value by one until the lower limit is
                // reached.
                if (lastValue > minLimit)
                {
                    lastValue--;
                    return lastValue;
                }
                else
                {
                    // we did lower level, count up:

                    if (maxRand)
                    {
                        maxLimit = getRand(minValue, maxValue);
                    }
                    else if (maxIncrem)
                    {
                        // Rises up to maxValue, then wraps to minValue + 1.
                        maxLimit = maxLimit < maxValue ? (maxLimit + 1) : (minValue + 1);
                    }
                    else
                    {
                        maxLimit = maxValue;
                    }
                    upWards = true;
                    if (stepUp)
                    {
                        ++lastValue;
                        return lastValue;
                    }
                    else
                    {
                        lastValue = maxLimit;
                        return maxLimit;
                    }
                }
            }
        }

        /// <summary>
        /// Random.Next excludes its upper bound, so a random limit lies in minValue..maxValue-1;
        /// range 2..5 gives 2..4.
        /// </summary>
        private int getRand(int minValue, int maxValue)
        {

            return autoRand.Next(minValue, maxValue);

        }
    }
}
