using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AlnoVex;
using AlnoVex.audio;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace AlnoVex.Tests
{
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

        // Runs the check again after each wait (50 ms if none is given) until it holds or ten seconds have passed: a busy machine is slow.
        public static void Eventually(Action check, Action wait = null)
        {
            for (DateTime end = DateTime.Now.AddSeconds(10); ; (wait ?? (() => Thread.Sleep(50)))())
            {
                try { check(); return; }
                catch (Exception) { if (DateTime.Now > end) throw; }
            }
        }

        public static void Tone(double hz, double amplitude)
        {
            File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("MIC_DIR"), "tone"), string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1}", hz, amplitude));
        }
    }
}
