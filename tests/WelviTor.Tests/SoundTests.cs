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
                sound.stop();
            }
        }
    }
}
