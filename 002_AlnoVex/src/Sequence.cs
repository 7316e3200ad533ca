/*
 * Edits, plays back and stores a speed program of 29 segments, each kept as a Point whose X is its
 * duration and whose Y is its speed, both scaled to pixels for drawing. The mouse handlers resize
 * a segment in place. getWidth sums the widths and records the last segment with nonzero speed,
 * and that index bounds both playback and flashing. A single worker thread runs either an endless
 * playback loop that sends speeds through the callback or a one-shot write of the program to a
 * device slot; the running flag, set before the thread starts, decides which. loadSequence and
 * saveSequence exchange the program as '#'-separated hex bytes in an INI file.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;

namespace AlnoVex
{
    public class Sequence
    {
        /// <summary>
        /// The array index is the segment number; X = duration × pixelsPerTimepart and Y = speed ×
        /// pixelsPerSpeedUnit.
        /// </summary>
        public Point[] sequenceValue;
        private int pixelsPerTimepart = 8;
        private Point mDown;
        /// <summary>
        /// The segment being dragged, or -1 when no drag is active.
        /// </summary>
        private int selectedRect = -1;
        /// <summary>
        /// Chooses the worker mode: true plays the sequence, false writes it to flash.
        /// </summary>
        private bool running;
        private int sequenceNo;
        private int height;
        private int pixelsPerSpeedUnit;
        /// <summary>
        /// Index of the last segment with speed above 0, or 0 when all speeds are 0; only getWidth
        /// recomputes it.
        /// </summary>
        public int lastGTZero;

        public delegate void SetSequenceDurationDelegate(int duration);
        /// <summary>
        /// Multiplier for every segment's duration: playback sleeps for duration × sequenceDuration
        /// × 100 ms.
        /// </summary>
        public int sequenceDuration;
        public System.Threading.Thread workerThread;
        /// <summary>
        /// Defaults to 0, so speed ranges over 0..15 and duration over 1..14, and both fit in a
        /// 4-bit nibble.
        /// </summary>
        private int minSpeed;

        private int minDuration = 1;

        private int maxDuration = 14;

        private int maxSpeed = 15;
        private UICallBackInterface callBack;

        /// <summary>
        /// pixelsPerSpeedUnit is still 0 while the loop runs, so setSegmentY clamps every Y to 0,
        /// and each segment starts at duration 1 and speed 0. A height of 150 then gives 10 pixels
        /// per speed step.
        /// </summary>
        public Sequence(int w, int h, UICallBackInterface callBack)
        {
            height = h;
            sequenceValue = new Point[29];
            for (int i = 0; i < sequenceValue.Length; i++)
            {
                setSegmentX(i, 1);
                setSegmentY(i, 1);
            }
            this.callBack = callBack;
            pixelsPerSpeedUnit = height / maxSpeed;
            sequenceDuration = 1;
        }

        /// <summary>
        /// Reads the data value from section seq and returns the drawing width plus a 3-pixel
        /// margin; if the value is missing, the segments stay unchanged.
        /// </summary>
        public int loadSequence(string fname)
        {
            String fullSeq = IniFileImpl.Open(fname, IniFileImpl.MODE.READ).GetString("seq", "data");
            if (fullSeq != null)
                convert(fullSeq);
            return getWidth() + 3;
        }

        /// <summary>
        /// All segments are first reset to duration 1 (0 clamped up) and speed 0, so segments
        /// missing from the string stay short and stopped. The high nibble of the first part goes
        /// to the callback as the sequence duration, and each later part fills the segment one
        /// before its index. For example, "30#5a#" gives duration 3, and segment 0 gets duration 10
        /// and speed 5; the empty part after the last '#' fails TryParse and is skipped.
        /// </summary>
        private void convert(String p)
        {
            for (int i = 0; i < sequenceValue.Length; i++)
            {
                setSegmentDuration(i, 0);
                setSegmentSpeed(i, 0);
            }
            String[] parts = p.Split('#');
            byte element;
            if (parts.Length > 0 && byte.TryParse(parts[0], System.Globalization.NumberStyles.HexNumber, null, out element))
            {
                //we got the sequence duration as hex, convert and push to gui
                callBack.SetSequenceDuration((element >> 4) & 0x0f);
                for (int i = 1; i < parts.Length; i++)
                {
                    try
                    {
                        if (byte.TryParse(parts[i], System.Globalization.NumberStyles.HexNumber, null, out element))
                        {
                            int dur = element & 0x0f;
                            int speed = (element >> 4) & 0x0f;
                            Console.WriteLine("Part : " + dur + " " + speed);
                            // Parts beyond the 29th segment are dropped by the index check in the
                            // setters.
                            setSegmentSpeed(i - 1, speed);
                            setSegmentDuration(i - 1, dur);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error reading inde : " + i + ", reason: " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// sequence duration in high nibble of the first component
        /// segments have dur in low nibble and speed in high nibble
        /// each component is separated by a '#'
        /// the saved file is made ini-compatible 
        /// </summary>
        /// <param name="fname"></param>
        public void saveSequence(string fname)
        {
            String seq = "";
            seq += ((sequenceDuration) << 4).ToString("x2") + "#";
            for (int i = 0; i < sequenceValue.Length; i++)
            {
                seq += getSegmentByte(i).ToString("x2") + "#";
            }
            IniFileImpl iniFile = IniFileImpl.Open(fname, IniFileImpl.MODE.WRITE);
            iniFile.Write("Header", "Info", "DalbetorSeq-Sequenzdatei");
            iniFile.Write("Header", "erstellt am", DateTime.Now.ToLongDateString());
            iniFile.Write("seq", "data", seq);
            iniFile.Save();
        }

        /// <summary>
        /// running is cleared before the thread starts so that Worker takes the flash path, and any
        /// running thread is aborted and joined first. The progress value passed on uses lastGTZero
        /// from the most recent getWidth call.
        /// </summary>
        public void WriteEEProm(int sequenceNo)
        {
            running = false;
            this.sequenceNo = sequenceNo;
            if (workerThread != null)
            {
                if (workerThread.IsAlive)
                {
                    workerThread.Abort();
                    workerThread.Join();
                }
            }
            workerThread = new System.Threading.Thread(Worker);
            workerThread.Start();
            callBack.SequenceWritingFlashProgress(lastGTZero + 3);
        }

        /// <summary>
        /// In play mode, i cycles from 0 up to lastGTZero + 1 and then back to 0, so one segment
        /// past the last moving one also plays; with lastGTZero 2 the order is 0,1,2,3,0. running
        /// is checked only after each sleep, so stop relies on aborting the thread. A segment of
        /// duration 4 with sequenceDuration 3 sleeps 1200 ms.
        /// </summary>
        public void Worker()
        {
            if (running)
            {
                Console.WriteLine("Playing sequence");
                int i = 0;
                while (running)
                {
                    callBack.SetSpeed(getSegmentSpeed(i));
                    int baseDur = sequenceDuration;
                    Console.WriteLine("SEQ: " + getSegmentSpeed(i) + "Dur: " + getSegmentDuration(i) * baseDur * 100 + " " + i);
                    System.Threading.Thread.Sleep(getSegmentDuration(i) * baseDur * 100);
                    if (i < sequenceValue.Length - 1 && i <= lastGTZero)
                    {
                        i++;
                    }
                    else
                    {
                        i = 0;
                    }
                }
                return;
            }
            bool success = false;
            // Slots 1 to 3 map to three fixed start bytes; any other slot fails at once and closes
            // the wait.
            switch (sequenceNo)
            {
                case 1:
                    success = callBack.SequenceWriteFlash(0xaa);
                    break;
                case 2:
                    success = callBack.SequenceWriteFlash(0xab);
                    break;
                case 3:
                    success = callBack.SequenceWriteFlash(0xac);
                    break;
                default:
                    success = false;
                    break;
            }

            // Each byte is followed by a 40 ms pause before the next write.
            System.Threading.Thread.Sleep(40);
            if (!success)
            {
                callBack.SequenceCloseWritingFlashWait();
                return;
            }
            // The header byte holds the sequence duration in its high nibble and 1 in its low
            // nibble, so duration 3 gives 0x31.
            byte data = (byte)((sequenceDuration & 0xf) << 4 | 0x1);

            success = callBack.SequenceWriteFlash(data);
            System.Threading.Thread.Sleep(40);
            if (!success)
            {
                callBack.SequenceCloseWritingFlashWait();
                return;
            }
            // Only segments 0..lastGTZero are sent, with one progress step each; any failed write
            // stops the transfer and closes the wait.
            for (int i = 0; i < sequenceValue.Length; i++)
            {
                if (i <= lastGTZero)
                {
                    callBack.IncrementProgress();
                    success = callBack.SequenceWriteFlash(getSegmentByte(i));
                    System.Threading.Thread.Sleep(40);
                    if (!success)
                    {
                        callBack.SequenceCloseWritingFlashWait();
                        return;
                    }
                }
            }
            // A zero byte ends the transfer; its result is not checked before the wait is closed.
            success = callBack.SequenceWriteFlash(0);
            callBack.SequenceCloseWritingFlashWait();
        }

        /// <summary>
        /// Walks the cumulative widths: with widths 8 and 16, x = 20 gives index 1 because 8 ≤ 20
        /// &lt; 24. Returns -1 beyond the last segment.
        /// </summary>
        private int getIndexAt(int x)
        {
            int numSequences = sequenceValue.Length;
            int curX = 0;
            for (int i = 0; i < numSequences; i++)
            {
                int brw = getSegmentX(i);
                if ((curX + brw) > x)
                {
                    return i;
                }
                curX += brw;
            }
            return -1;
        }

        public int getSegmentY(int index)
        {
            return sequenceValue[index].Y;
        }

        /// <summary>
        /// Clamped to minSpeed..maxSpeed in pixels; unlike setSegmentSpeed, the value is not
        /// rounded to a whole speed step.
        /// </summary>
        public void setSegmentY(int index, int y)
        {
            Point currTemp = sequenceValue[index];
            if (y < minSpeed * pixelsPerSpeedUnit)
            {
                y = minSpeed * pixelsPerSpeedUnit;
            }
            if (y > maxSpeed * pixelsPerSpeedUnit)
            {
                y = maxSpeed * pixelsPerSpeedUnit;
            }
            currTemp.Y = y;
            sequenceValue[index] = currTemp;
        }

        /// <summary>
        /// Integer division, so a Y that lies between steps rounds down; Y 25 with 10 pixels per
        /// unit gives speed 2.
        /// </summary>
        public int getSegmentSpeed(int index)
        {
            return sequenceValue[index].Y / pixelsPerSpeedUnit;
        }

        public void setSegmentSpeed(int index, int speed)
        {
            if (speed < minSpeed)
            {
                speed = minSpeed;
            }
            if (speed > maxSpeed)
            {
                speed = maxSpeed;
            }
            if (index < sequenceValue.Length)
            {
                Point currTemp = sequenceValue[index];
                currTemp.Y = speed * pixelsPerSpeedUnit;
                sequenceValue[index] = currTemp;
            }
        }

        public int getSegmentX(int index)
        {
            return sequenceValue[index].X;
        }

        /// <summary>
        /// Clamped to 8..112 pixels, that is, durations 1..14 at 8 pixels each.
        /// </summary>
        private void setSegmentX(int index, int x)
        {
            if (x < minDuration * pixelsPerTimepart)
            {
                x = minDuration * pixelsPerTimepart;
            }
            if (x > maxDuration * pixelsPerTimepart)
            {
                x = maxDuration * pixelsPerTimepart;
            }
            Point currTemp = sequenceValue[index];
            if (currTemp == null)
            {
                currTemp = new Point(x, 0);
            }
            else
            {
                currTemp.X = x;
            }
            sequenceValue[index] = currTemp;
        }


        /// <summary>
        /// Packs the speed into the high nibble and the duration into the low nibble, the same
        /// layout convert reads; speed 5 and duration 10 give 0x5a.
        /// </summary>
        private byte getSegmentByte(int i)
        {
            int speed = getSegmentSpeed(i);
            int duration = getSegmentDuration(i);
            Console.WriteLine("Got a byte at " + i + " with speed " + speed + " and duration " + duration);
            return (byte)(((duration & 0xf) | ((speed & 0x0f) << 4)));
        }

        private int getSegmentDuration(int index)
        {
            return sequenceValue[index].X / pixelsPerTimepart;
        }

        private void setSegmentDuration(int index, int duration)
        {
            if (duration < minDuration)
            {
                duration = minDuration;
            }
            if (duration > maxDuration)
            {
                duration = maxDuration;
            }
            if (index < sequenceValue.Length)
            {
                Point currTemp = sequenceValue[index];
                currTemp.X = duration * pixelsPerTimepart;
                sequenceValue[index] = currTemp;
            }
        }

        /// <summary>
        /// A press outside every segment keeps the previous selection.
        /// </summary>
        public void mouseDown(int xm, int y)
        {
            int intrIndex = getIndexAt(xm);
            if (intrIndex >= 0 && intrIndex < sequenceValue.Length)
            {
                selectedRect = intrIndex;
                mDown = new Point(xm, y);
            }
            Console.WriteLine("mdown: " + xm + "sel: " + selectedRect);
        }

        public void mouseUp()
        {
            selectedRect = -1;
        }

        /// <summary>
        /// Moving right by dx widens the segment by dx, and moving up raises Y, because screen y
        /// grows downward. mDown is reset on each call, so later moves apply only the new delta.
        /// Returns the new total width plus the same 3-pixel margin as loadSequence.
        /// </summary>
        public int mouseMove(int x, int y)
        {
            if (selectedRect >= 0 && selectedRect < sequenceValue.Length)
            {
                int dfx = mDown.X - x;
                int dfy = mDown.Y - y;
                int xo = getSegmentX(selectedRect);
                xo -= dfx;
                setSegmentX(selectedRect, xo);

                int yo = getSegmentY(selectedRect);
                yo += dfy;
                setSegmentY(selectedRect, yo);
                mDown = new Point(x, y);
            }
            return getWidth() + 3;
        }

        /// <summary>
        /// Besides summing the widths, this updates lastGTZero, which Worker and WriteEEProm rely
        /// on, so it must run after edits for them to see the current end.
        /// </summary>
        public int getWidth()
        {
            int numSequences = sequenceValue.Length;
            int curX = 0;
            lastGTZero = 0;
            for (int i = 0; i < numSequences; i++)
            {
                int val = getSegmentX(i);
                curX += val;
                int speed = getSegmentSpeed(i);
                if (speed > 0)
                    lastGTZero = i;
            }
            return curX;
        }

        /// <summary>
        /// running is set after the old thread is joined and before the new one starts, so the new
        /// worker plays.
        /// </summary>
        public virtual void playIntervall()
        {
            running = false;
            if (workerThread != null)
            {
                workerThread.Abort();
                workerThread.Join();
            }
            running = true;
            workerThread = new System.Threading.Thread(Worker);
            workerThread.Start();
        }

        /// <summary>
        /// After clearing running, this aborts a live worker, which also cuts off a flash write in
        /// progress.
        /// </summary>
        public void stop()
        {
            running = false;
            if (workerThread != null)
            {
                if (workerThread.IsAlive)
                {
                    workerThread.Abort();
                    workerThread.Join();
                }
            }
        }
    }
}
