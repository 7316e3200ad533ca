/*
 * Checks that StoredSettings writes the sound limit lists and the remote device entries into the
 * Settings storage and reads them back. It also checks how limit lists that don't fit are
 * repaired.
 */
using System.Linq;
using Xunit;

namespace AlnoVex.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void LimitsAndRemoteDevicesSurviveSaveAndLoad()
        {
            StoredSettings saved = new StoredSettings(new WelviTor.Properties.Settings());
            int[] upper = Enumerable.Range(60, 18).ToArray();
            saved.SoundUpper = upper;
            saved.SoundLower = Enumerable.Repeat(40, 18).ToArray();
            // Even the host name that cannot resolve is kept as given, in list order.
            saved.IPConnectors = new[] { new IPConnector("Wohnzimmer", "127.0.0.1", 9, "geheim"), new IPConnector("Bad", "localhost", 40000, "pw"), new IPConnector("Fort", "nicht.da.invalid", 1, "pw") }.ToList();
            saved.Save();

            // A new instance over fresh Settings can see these values only through what Save
            // stored.
            StoredSettings loaded = new StoredSettings(new WelviTor.Properties.Settings());
            Assert.Equal(upper, loaded.SoundUpper);
            Assert.Equal(Enumerable.Repeat(40, 18), loaded.SoundLower);
            Assert.Equal(new[] { "Wohnzimmer~127.0.0.1~9~geheim", "Bad~localhost~40000~pw", "Fort~nicht.da.invalid~1~pw" },
                loaded.IPConnectors.Select(c => c.name + "~" + c.ipOrDNSName + "~" + c.port + "~" + c.password));
        }

        [Fact]
        public void LimitListsOfAnotherLengthFallBackToDefaults()
        {
            WelviTor.Properties.Settings storage = new WelviTor.Properties.Settings();
            storage.SoundUpperSetting = "1;2;3;";
            storage.SoundLowerSetting = string.Concat(Enumerable.Repeat("x;", 17)) + "7;";
            StoredSettings s = new StoredSettings(storage);
            // Three entries instead of 18 discard the whole list for the default of 70; in the
            // lower list only the unparsable x entries fall back to 50, while 7 stays.
            Assert.Equal(Enumerable.Repeat(70, 18), s.SoundUpper);
            Assert.Equal(Enumerable.Repeat(50, 17).Concat(new[] { 7 }), s.SoundLower);
        }
    }
}
