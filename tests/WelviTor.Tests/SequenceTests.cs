/*
 * Tests Sequence, which builds a speed curve from mouse drags: saving and reloading it, reading it
 * from an ini-style file, ignoring a move without a press, and writing it to flash through the UI,
 * where a failed write ends the transfer.
 */
using System.IO;
using Xunit;

namespace AlnoVex.Tests
{
    public class SequenceTests
    {
        // 150 px high: 10 px a speed unit; 8 px a time unit.
        static Sequence Drawn(RecordingUI ui)
        {
            // Every segment starts 8 px wide with speed 0, so dragging segment 0 16 px right makes
            // it 24 px, which is duration 3; segment 1 then spans 24..32, so x=36 lands in segment
            // 2.
            Sequence s = new Sequence(400, 150, ui);
            Drag(s, 0, 16, 30);      // segment 0: duration 3, speed 3
            Drag(s, 36, 8, 50);      // segment 2: duration 2, speed 5
            return s;
        }

        static void Drag(Sequence s, int x, int dx, int dy)
        {
            // Pressing at y=100 and moving up by dy raises the speed, so 30 px gives 3.
            s.mouseDown(x, 100);
            s.mouseMove(x + dx, 100 - dy);
            s.mouseUp();
        }

        [Fact]
        public void SavedSequenceOpensAgain()
        {
            string file = Path.GetTempFileName();
            Sequence s = Drawn(new RecordingUI());
            s.sequenceDuration = 3;
            s.saveSequence(file);

            RecordingUI ui = new RecordingUI();
            Sequence loaded = new Sequence(400, 150, ui);
            // loadSequence returns getWidth() + 3 here, as it does for the empty file below, so
            // the real checks are the UI duration and each segment.
            Assert.Equal(s.getWidth() + 3, loaded.loadSequence(file));
            Assert.Equal(3, ui.duration);
            for (int i = 0; i < s.sequenceValue.Length; i++)
            {
                Assert.Equal(s.getSegmentX(i), loaded.getSegmentX(i));
                Assert.Equal(s.getSegmentSpeed(i), loaded.getSegmentSpeed(i));
            }
        }

        [Fact]
        public void IniReaderFindsTheKeyInItsSection()
        {
            string file = Path.GetTempFileName();
            // Only the data key under the padded '[ seq ]' section should count; the comment, the
            // line without '=' and the Header and other keys must not change the result.
            File.WriteAllLines(file, new[] { "; comment", "[Header]", "data=20#ff#", "Info=x=y", "[ seq ]", "note", "data=50#53#12#zz#", "[other]", "data=10#" });
            RecordingUI ui = new RecordingUI();
            Sequence s = new Sequence(400, 150, ui);
            s.loadSequence(file);
            Assert.Equal(5, ui.duration);
            Assert.Equal(new[] { 5, 1, 0 }, new[] { s.getSegmentSpeed(0), s.getSegmentSpeed(1), s.getSegmentSpeed(2) });
            // Widths of 24, 16 and 8 are durations 3, 2 and 1 at 8 px each.
            Assert.Equal(new[] { 24, 16, 8 }, new[] { s.getSegmentX(0), s.getSegmentX(1), s.getSegmentX(2) });

            // An empty file holds no sequence.
            File.WriteAllText(file, "");
            Assert.Equal(s.getWidth() + 3, s.loadSequence(file));
        }

        [Fact]
        public void DragWithoutPressChangesNothing()
        {
            Sequence s = new Sequence(400, 150, new RecordingUI());
            s.mouseMove(50, 10);
            Assert.Equal(new[] { 8, 0 }, new[] { s.getSegmentX(0), s.getSegmentSpeed(0) });
        }

        [Fact]
        public void FailedFlashWriteStops()
        {
            RecordingUI ui = new RecordingUI { failAt = 2 };
            Sequence s = Drawn(ui);
            s.WriteEEProm(SequenceInfo.SequenceSlot.SEQUENCE_SLOT_1);
            Assert.True(ui.closed.WaitOne(5000));
            // With failAt = 2, only the first two bytes reach flash, yet closed is still
            // signalled.
            Assert.Equal(new byte[] { 0xaa, 0x11 }, ui.flash.ToArray());

            ui = new RecordingUI();
            s = Drawn(ui);
            // Slot 0 writes nothing but still signals closed.
            s.WriteEEProm(0);
            Assert.True(ui.closed.WaitOne(5000));
            Assert.Empty(ui.flash);
        }
    }
}
