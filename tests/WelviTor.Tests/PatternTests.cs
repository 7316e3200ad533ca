/*
 * Checks the speed values Pattern produces: one test plays a pattern through a callback, and the
 * others pull values one at a time with Preview under stepwise, incremental or random limits.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AlnoVex.intervall;
using Xunit;

namespace AlnoVex.Tests
{
    public class PatternTests
    {
        static int[] Preview(Pattern p, int n)
        {
            // Each nextstep call advances the run view, so the n values come out in play order.
            return Enumerable.Range(0, n).Select(i => p.runView.nextstep()).ToArray();
        }

        [Fact]
        public void PlayingDrivesFixedLimits()
        {
            Pattern p = new Pattern(100, 100);
            p.SetMinMax(2, 6);
            List<int> speeds = new List<int>();
            p.playIntervall(v => { lock (speeds) speeds.Add(v); });
            StandIns.Eventually(() => Assert.True(speeds.Count >= 4));
            p.stop();
            // With no pattern chosen, the speed swaps between the two limits, starting at the min.
            Assert.Equal(new[] { 2, 6, 2, 6 }, speeds.Take(4));
        }

        [Fact]
        public void StepwiseCountsUpAndDown()
        {
            Pattern p = new Pattern(100, 100);
            p.SetMinMax(2, 4);
            p.StepChanged(true, true);
            Assert.Equal(new[] { 2, 3, 4, 3, 2, 3, 4 }, Preview(p, 7));
        }

        [Fact]
        public void IncrementalLimitsMoveEachCycle()
        {
            Pattern p = new Pattern(100, 100);
            p.SetMinMax(2, 5);
            p.MinPatternChanged(false, true);
            // Between highs of 5, the low walks 4, 3, 2 and then returns to 5.
            Assert.Equal(new[] { 5, 4, 5, 3, 5, 2, 5, 5 }, Preview(p, 8));
            p.MinPatternChanged(false, false);
            p.MaxPatternChanged(false, true);
            // With only the max pattern on, the high climbs 3, 4, 5 between lows of 2 and then
            // restarts at 3.
            Assert.Equal(new[] { 2, 3, 2, 4, 2, 5, 2, 3 }, Preview(p, 8));
        }

        [Fact]
        public void RandomLimitsStayBelowMax()
        {
            Pattern p = new Pattern(100, 100);
            p.SetMinMax(3, 9);
            p.MinPatternChanged(true, false);
            p.MaxPatternChanged(true, false);
            int[] values = Preview(p, 200);
            // No value reaches 9, and more than two distinct values show the limits really vary
            // rather than just swap.
            Assert.All(values, v => Assert.InRange(v, 3, 8));
            Assert.True(values.Distinct().Count() > 2);
        }
    }
}
