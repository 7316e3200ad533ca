/*
 * Tests that Sound turns audio levels into speeds on the UI: a loud tone reaches the top speed
 * given to the constructor, a faint one drops to zero, and one timer tick reports the loudest
 * band.
 */
using System.Reflection;
using System.Threading;
using AlnoVex.audio;
using Xunit;

namespace AlnoVex.Tests
{
    public class SoundTests
    {
        [Fact]
        public void LoudToneDrivesSpeedToMaxVibrationQuietToneToZero()
        {
            // Empty limit strings leave the default limits of 50 and 70.
            StoredSettings.Init(new WelviTor.Properties.Settings { SoundUpperSetting = "", SoundLowerSetting = "" });
            RecordingUI ui = new RecordingUI();
            StandIns.Tone(1000, 0.5);
            Sound sound = new Sound(ui, 20, 9);
            Assert.True(sound.initSounds() >= 0);
            Assert.Contains(ui.mapping, m => m.ToString() == "mic");
            sound.Start();
            try
            {
                StandIns.Eventually(() => Assert.Equal(9, ui.LastSpeed()));
                StandIns.Tone(1000, 0.0005);
                StandIns.Eventually(() => Assert.Equal(0, ui.LastSpeed()));
            }
            finally
            {
                // Running stop in finally means a failed check still stops the sound.
                sound.stop();
            }
        }

        [Fact]
        public void LoudestBandBetweenItsLimitsSetsTheSpeed()
        {
            StoredSettings.Init(new WelviTor.Properties.Settings { SoundUpperSetting = "", SoundLowerSetting = "" });
            RecordingUI ui = new RecordingUI();
            Sound sound = new Sound(ui, 20, 15);
            // Limits 50..70; each tick first lowers a level by 4: 68 gives 10 of 15, 61 gives 5.
            sound.meterDataCopy[3] = 68;
            sound.meterDataCopy[9] = 61;
            // TimerCallback is private, so one tick runs through reflection; band 9 would give 5,
            // so ui.speeds holding only 10 shows the louder band wins.
            typeof(Sound).GetMethod("TimerCallback", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sound, new object[] { null });
            Assert.Equal(new[] { 10 }, ui.speeds);
        }
    }
}
