using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using AlnoVex;
using AlnoVex.audio;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace AlnoVex.Tests
{
    // The settings keys that StoredSettings reads.
    public class TestSettings : ApplicationSettingsBase
    {
        [UserScopedSetting, DefaultSettingValue("")] public string SoundUpperSetting { get { return (string)this["SoundUpperSetting"]; } set { this["SoundUpperSetting"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")] public string SoundLowerSetting { get { return (string)this["SoundLowerSetting"]; } set { this["SoundLowerSetting"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")] public string RemoteDevices { get { return (string)this["RemoteDevices"]; } set { this["RemoteDevices"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")] public string LocalPassword { get { return (string)this["LocalPassword"]; } set { this["LocalPassword"] = value; } }
        [UserScopedSetting, DefaultSettingValue("4711")] public string LocalPort { get { return (string)this["LocalPort"]; } set { this["LocalPort"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")] public string BluetoothDevice { get { return (string)this["BluetoothDevice"]; } set { this["BluetoothDevice"] = value; } }
        [UserScopedSetting, DefaultSettingValue("0")] public int BluetoothType { get { return (int)this["BluetoothType"]; } set { this["BluetoothType"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")] public string Port { get { return (string)this["Port"]; } set { this["Port"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")] public bool ShowComPorts { get { return (bool)this["ShowComPorts"]; } set { this["ShowComPorts"] = value; } }
    }

    // Records what the library asks of the UI; flash bytes go on to the given manager, if any.
    public class RecordingUI : UICallBackInterface
    {
        public List<int> speeds = new List<int>();
        public List<byte> flash = new List<byte>();
        public int duration = -1, progress = -1, failAt = -1;
        public ManualResetEvent closed = new ManualResetEvent(false);
        public List<PAMapper> mapping;
        public ConnectionManager manager;

        public void SetSequenceDuration(int p) { duration = p; }
        public void SetSpeed(int speed) { lock (speeds) speeds.Add(speed); }
        public void SequenceWritingFlashProgress(int amount) { progress = amount; }
        public bool SequenceWriteFlash(byte p)
        {
            if (flash.Count == failAt) return false;
            flash.Add(p);
            return manager == null || manager.writeFlash(p);
        }
        public void SequenceCloseWritingFlashWait() { closed.Set(); }
        public void IncrementProgress() { }
        public void SetSoundMapping(List<PAMapper> pamap, int selected) { mapping = pamap; }
        public void RefreshView() { }
        public int LastSpeed() { lock (speeds) return speeds.Last(); }
    }

    public static class StandIns
    {
        public static string Ports { get { return Environment.GetEnvironmentVariable("DALBETOR_PORTS"); } }

        // Lines the device stand-in logged since the given count of lines.
        public static List<string> DeviceLog(int from)
        {
            using (var r = new StreamReader(new FileStream(Environment.GetEnvironmentVariable("DALBETOR_LOG"), FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite)))
            {
                return r.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Skip(from).ToList();
            }
        }

        public static void Tone(double hz, double amplitude)
        {
            File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("MIC_DIR"), "tone"), string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1}", hz, amplitude));
        }
    }
}
