/*
 * Drives MainView, as Program.Main creates it, through reflection on its private fields and
 * handlers. The tests pump the WinForms message loop so queued work runs, then check the device
 * command log of StandIns. Each test starts from empty Bluetooth and sound settings. It notes how
 * long the log already is, so that Speeds and Tcp see only that test's lines. Modal finds a dialog
 * by its title from a timer while the click handler is blocked showing it. The Bluetooth and
 * remote tests temporarily change BLUETOOTH_DEVICES or start a listener.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AlnoVex;
using AlnoVex.Tests;
using Xunit;

namespace WelviTor.Tests
{
    // The jobs run through MainView as Program.Main creates it, on the device and microphone stand-ins.
    public class MainViewTests : IDisposable
    {
        MainView view;
        /// <summary>
        /// This is the number of device log lines present before this test's view exists; Speeds
        /// and Tcp skip them.
        /// </summary>
        int logged;

        public MainViewTests()
        {
            // Counted before the view is created, so the commands the view sends while starting up
            // belong to this test.
            logged = StandIns.DeviceLog(0).Count;
            // Clears the saved device and sound limits before the view is built, so a value saved
            // by an earlier test cannot change this one's start.
            Properties.Settings.Default.BluetoothDevice = "";
            Properties.Settings.Default.SoundUpperSetting = "";
            Properties.Settings.Default.SoundLowerSetting = "";
            view = new MainView();
            view.Show();
        }

        public void Dispose()
        {
            // Skipped where a test has already closed the view; closing a disposed form would
            // throw.
            if (!view.IsDisposed)
            {
                view.Close();
            }
        }

        static T Get<T>(object o, string field)
        {
            // Finds only fields declared on the object's own type, because private fields of base
            // classes are not returned. A wrong name makes GetField give null and the cast or
            // GetValue throw.
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static void Call(object o, string method, params object[] args)
        {
            // An exception in the handler arrives wrapped in a TargetInvocationException.
            o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        static void Pump(int ms)
        {
            // Keeps the message loop running for about ms milliseconds, so timers, Invoke
            // callbacks and events queued by the view run on this thread.
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        static void Eventually(Action check)
        {
            // Hands StandIns.Eventually the check and a 50 ms pump as its wait step, so the view
            // keeps processing messages between attempts.
            StandIns.Eventually(check, () => Pump(50));
        }

        List<int> Speeds()
        {
            // Only serial speed lines count, each parsed from its last word: "serial: speed 7"
            // gives 7. Bluetooth lines are read by Tcp instead.
            return StandIns.DeviceLog(logged).Where(l => l.StartsWith("serial: speed")).Select(l => int.Parse(l.Split(' ').Last())).ToList();
        }

        string Status()
        {
            // The status text is the tooltip that speedLabelToolTip shows on vibrationPanel.
            return Get<ToolTip>(view, "speedLabelToolTip").GetToolTip(Get<Panel>(view, "vibrationPanel"));
        }

        void Run(bool on)
        {
            // Setting Checked raises CheckedChanged just as a click on the Start box would.
            Get<CheckBox>(view, "runner").Checked = on;
        }

        T Tab<T>(string tab, string content)
        {
            // The tab is selected first, because the selected tab decides which job Run starts.
            Get<TabControl>(view, "activeViewTab").SelectedTab = Get<TabPage>(view, tab);
            return Get<T>(view, content);
        }

        // Opens the port list as the user does; it selects the identified device, or the pick.
        ComboBox OpenPortList()
        {
            ComboBox ports = Get<ComboBox>(view, "comSelector");
            // Calls the DropDown handler directly, which fills the list and selects an item as
            // opening it would.
            Call(view, "comSelector_DropDown", ports, EventArgs.Empty);
            return ports;
        }

        void ConnectDevice()
        {
            // The selected port must hold an identified device. The speed and slot tests rely on
            // this.
            Assert.True(((Connector)OpenPortList().SelectedItem).IsDetected());
            Assert.Equal("DalbeTor erkannt.", Status());
        }

        // Clicks a button of the given control; once a dialog with the given title opens, hands it to the check and closes it.
        static void Modal(object control, string click, string title, Action<Form> check)
        {
            // A WinForms timer still ticks inside the modal loop of ShowDialog, so it can find the
            // dialog while Call below is blocked.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            Exception failed = null;
            bool seen = false;
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title);
                if (dialog != null)
                {
                    timer.Stop();
                    seen = true;
                    // The failure is stored and rethrown after Call returns; thrown inside Tick,
                    // it would go to Application.ThreadException instead of the test.
                    try { check(dialog); } catch (Exception ex) { failed = ex; }
                    // Closing the dialog returns from ShowDialog and so lets Call return.
                    dialog.Close();
                }
            };
            timer.Start();
            Call(control, click, null, EventArgs.Empty);
            // Stops the timer when the handler opened no dialog at all; seen then stays false and
            // the assertion below fails with the title.
            timer.Stop();
            if (failed != null) throw failed;
            Assert.True(seen, title);
        }

        [Fact]
        public void StartShowsTabsButtonsAndConnectionState()
        {
            Assert.Equal(new[] { "Manuell", "Muster", "Sequenz", "Geräusch" }, Get<TabControl>(view, "activeViewTab").TabPages.Cast<TabPage>().Select(t => t.Text));
            Assert.Equal(new[] { "Start", "Über", "Optionen", "Bluetooth" }, new[] { "runner", "aboutButton", "options", "bluetoothButton" }.Select(b => Get<Control>(view, b).Text));
            // With no device connected at start, the status names a port that cannot be opened.
            Assert.Matches("^Port .* kann nicht geöffnet werden.$", Status());
            // The port list stays hidden until ShowComPorts is set, as
            // OptionsShowComPortsAndKeepTheSetting shows.
            Assert.False(Get<ComboBox>(view, "comSelector").Visible);
        }

        [Fact]
        public void ManualSliderSetsSpeedAndStopSendsZero()
        {
            ConnectDevice();
            TrackBar slider = Get<TrackBar>(Tab<ManualTabContent>("manualTab", "manualTabContent"), "manualSpeed");
            slider.Value = 3;
            Run(true);
            slider.Value = 7;
            Run(false);
            slider.Value = 9;
            // 3 is sent when running starts, 7 while running, and 0 on stop. The 9 set after
            // stopping is never sent.
            Eventually(() => Assert.Equal(new[] { 3, 7, 0 }, Speeds()));
        }

        [Fact]
        public void PatternDrivesSpeedStepwise()
        {
            ConnectDevice();
            PatternTabContent pattern = Tab<PatternTabContent>("patternTab", "patternTabContent");
            Get<TrackBar>(pattern, "maxTrack").Value = 5;
            Get<TrackBar>(pattern, "minTrack").Value = 3;
            Get<CheckBox>(pattern, "stepUp").Checked = true;
            Get<CheckBox>(pattern, "stepDown").Checked = true;
            Run(true);
            // With minimum 3, maximum 5 and both step boxes checked, the speed climbs 3, 4, 5 and
            // falls back 4, 3.
            Eventually(() => Assert.Equal(new[] { 3, 4, 5, 4, 3 }, Speeds().Take(5)));
            Run(false);
            Eventually(() => Assert.Equal(0, Speeds().Last()));
        }

        Sequence DrawSequence()
        {
            // The draw panel is 122 px high: 8 px a speed unit, 8 px a time unit.
            Sequence sequence = Get<Sequence>(Tab<SequenceTabContent>("sequenceTab", "sequenceTabContent"), "sequence");
            // One stroke from (4, 100) to (20, 68). The tests below expect it to play with speed 4
            // and to be written as header 0x11 and one segment 0x43.
            sequence.mouseDown(4, 100);
            sequence.mouseMove(20, 68);
            sequence.mouseUp();
            return sequence;
        }

        [Fact]
        public void DrawnSequencePlays()
        {
            ConnectDevice();
            DrawSequence();
            // Painted from the panel's baseline also when only a part of it is repainted: speed 4 at 32 px above it.
            SequenceTabContent content = Get<SequenceTabContent>(view, "sequenceTabContent");
            Panel panel = Get<Panel>(content, "sequenceDrawPanel");
            using (Bitmap painted = new Bitmap(panel.Width, panel.Height))
            {
                // The clip covers only a 40 × 30 corner, so the pixel checked below is right only
                // if the baseline comes from the panel height and not from the clip.
                using (Graphics g = Graphics.FromImage(painted)) content.paint(g, new Rectangle(0, 0, 40, 30));
                // Speed 4 at 8 px a unit is 32 px above the baseline, which lies 2 px above the
                // panel's bottom edge.
                Assert.Equal(Color.Black.ToArgb(), painted.GetPixel(12, panel.Height - 2 - 32).ToArgb());
            }
            Run(true);
            Eventually(() => Assert.Equal(new[] { 4, 0, 4 }, Speeds().Take(3)));
            Run(false);
        }

        [Fact]
        public void SequenceIsWrittenToTheChosenSlot()
        {
            ConnectDevice();
            DrawSequence();
            // The slot 3 button; SkipWhile drops the ident and any earlier lines before the
            // expected write.
            Call(Get<SequenceTabContent>(view, "sequenceTabContent"), "toDevice3_Click", null, EventArgs.Empty);
            Eventually(() => Assert.Equal(new[] { "serial: slot 3", "serial: header 0x11", "serial: segment 0x43", "serial: end of slot 3" },
                StandIns.DeviceLog(logged).SkipWhile(l => l != "serial: slot 3")));
        }

        [Fact]
        public void SoundDrivesSpeedAndLimitsAreDragged()
        {
            ConnectDevice();
            SoundTabContent sound = Tab<SoundTabContent>("soundTab", "soundTabContent");
            StandIns.Tone(1000, 0.5);
            Run(true);
            // After StandIns.Tone(1000, 0.5) the first speed sent must be 15, and after Tone(1000,
            // 0.0005) the last one must be 0.
            Eventually(() => Assert.Equal(15, Speeds().First()));
            StandIns.Tone(1000, 0.0005);
            Eventually(() => Assert.Equal(0, Speeds().Last()));
            Run(false);

            // Band 2 (80 Hz) starts at x 55; its upper limit 70 is drawn at y 127 - 70.
            Panel panel = Get<Panel>(sound, "soundPanel");
            int before = StoredSettings.INSTANCE.SoundUpper[2], lower = StoredSettings.INSTANCE.SoundLower[2];
            // Pressing on the upper line grabs it. For example, with before = 70 the press is at y
            // 57 and the release at y 37, so the upper limit becomes 90 while the lower one stays.
            Call(sound, "soundPanel_MouseDown", panel, new MouseEventArgs(MouseButtons.Left, 1, 60, 127 - before, 0));
            Call(sound, "soundPanel_MouseMove", panel, new MouseEventArgs(MouseButtons.Left, 1, 60, 127 - before - 20, 0));
            Call(sound, "soundPanel_MouseUp", panel, new MouseEventArgs(MouseButtons.Left, 1, 60, 127 - before - 20, 0));
            Assert.Equal(before + 20, StoredSettings.INSTANCE.SoundUpper[2]);
            Assert.Equal(lower, StoredSettings.INSTANCE.SoundLower[2]);
        }

        [Fact]
        public void UnusablePortIsShownUnavailableAndFlashWriteFails()
        {
            // An empty file at this path makes the port list offer it although no device answers
            // there.
            File.WriteAllText("/dev/ttyUSB9", "");
            try
            {
                ComboBox ports = OpenPortList();
                ports.SelectedItem = ports.Items.Cast<Connector>().Single(c => c.ToString() == "/dev/ttyUSB9");
                Assert.Equal("Das Gerät an /dev/ttyUSB9 ist nicht verfügbar.", Status());
                DrawSequence();
                // Writing to the unusable port must open the "Fehler beim Schreiben" dialog, and
                // no slot command may appear in the log.
                Modal(Get<SequenceTabContent>(view, "sequenceTabContent"), "toDevice_Click", "Fehler beim Schreiben", dialog => { });
                Assert.DoesNotContain(StandIns.DeviceLog(logged), l => l.Contains("slot"));
            }
            finally
            {
                // Removed in finally so later tests do not find the port.
                File.Delete("/dev/ttyUSB9");
            }
        }

        [Fact]
        public void OptionsShowComPortsAndKeepTheSetting()
        {
            // Cleared first, so it is the check box in the dialog that makes the list visible.
            StoredSettings.INSTANCE.ShowComPorts = false;
            Modal(view, "options_Click", "Optionen", dialog => Get<CheckBox>(dialog, "showComPorts").Checked = true);
            Assert.True(Get<ComboBox>(view, "comSelector").Visible);
            // A new Settings instance loads the saved values, so this proves the option was saved
            // and not only kept in memory.
            Assert.True(new Properties.Settings().ShowComPorts);
        }

        [Fact]
        public void AboutDialogNamesTheProgram()
        {
            // Passes as soon as a form titled "Über WelviTor" opens.
            Modal(view, "about_Click", "Über WelviTor", dialog => { });
        }

        [Fact]
        public void ClosingStopsThePatternAndSendsZero()
        {
            ConnectDevice();
            Tab<PatternTabContent>("patternTab", "patternTabContent");
            Run(true);
            // Waits until the pattern has sent at least one speed before closing.
            Eventually(() => Assert.NotEmpty(Speeds()));
            view.Close();
            Eventually(() => Assert.Equal(0, Speeds().Last()));
            int count = Speeds().Count;
            Pump(300);
            // After the closing 0, pumping for 300 ms more must add no speed, so the pattern
            // really stopped.
            Assert.Equal(count, Speeds().Count);
        }

        List<string> Tcp()
        {
            // These are the lines logged by the TCP ends of the emulated Bluetooth devices.
            return StandIns.DeviceLog(logged).Where(l => l.StartsWith("tcp:")).ToList();
        }

        // Bluetooth button, device search, pick.
        void PickBluetoothDevice(string name)
        {
            Modal(view, "bluetoothButton_ClickAsync", "Bluetooth-Geräte", dialog =>
            {
                ListBox devices = Get<ListBox>(dialog, "devices");
                devices.SelectedItem = devices.Items.Cast<object>().Single(d => d.ToString() == name);
                // Setting DialogResult before Modal closes the dialog makes the view take the
                // selected device.
                dialog.DialogResult = DialogResult.OK;
            });
        }

        // The pick; then the manual slider and a write to slot 1.
        void BluetoothDeviceConnectsAndIsDriven(string name)
        {
            PickBluetoothDevice(name);
            // The connection is made asynchronously, so this waits up to 50 × 100 ms for the
            // button to show the device name.
            for (int i = 0; i < 50 && Get<Button>(view, "bluetoothButton").Text != name; i++) Pump(100);
            Assert.Equal(name, Get<Button>(view, "bluetoothButton").Text);
            Assert.Equal("DalbeTor erkannt.", Status());
            // Both "Bluetooth#" and "BluetoothLE#" ids start this way.
            Assert.StartsWith("Bluetooth", StoredSettings.INSTANCE.BluetoothDevice);

            TrackBar slider = Get<TrackBar>(Tab<ManualTabContent>("manualTab", "manualTabContent"), "manualSpeed");
            slider.Value = 6;
            Run(true);
            Run(false);
            DrawSequence();
            Call(Get<SequenceTabContent>(view, "sequenceTabContent"), "toDevice_Click", null, EventArgs.Empty);
            // The ident at connecting is followed by 6 and 0 from start and stop, then the drawn
            // sequence written to slot 1 by toDevice_Click.
            Eventually(() => Assert.Equal(new[] { "tcp: ident", "tcp: speed 6", "tcp: speed 0", "tcp: slot 1", "tcp: header 0x11", "tcp: segment 0x43", "tcp: end of slot 1" }, Tcp()));
        }

        [Fact]
        public void BluetoothClassicDeviceConnectsAndIsDriven()
        {
            BluetoothDeviceConnectsAndIsDriven("DalbeTor Classic");
        }

        [Fact]
        public void BluetoothLEDeviceConnectsAndIsDriven()
        {
            BluetoothDeviceConnectsAndIsDriven("DalbeTor LE");
        }

        [Fact]
        public void UnreachableBluetoothDeviceLeavesTheProgramRunning()
        {
            string devices = Environment.GetEnvironmentVariable("BLUETOOTH_DEVICES");
            System.Net.Sockets.TcpListener closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            closed.Start();
            closed.Stop();
            // A listener started and stopped again leaves a port on which nothing listens, so
            // connecting to "Fort" fails.
            Environment.SetEnvironmentVariable("BLUETOOTH_DEVICES", "Bluetooth#fort,Fort,127.0.0.1:" + ((System.Net.IPEndPoint)closed.LocalEndpoint).Port);
            Exception thrown = null;
            // Any exception that reaches the UI thread is recorded. The test expects none, and the
            // button must keep its plain "Bluetooth" text.
            ThreadExceptionEventHandler record = (s, e) => thrown = e.Exception;
            Application.ThreadException += record;
            try
            {
                PickBluetoothDevice("Fort");
                Pump(1000);
                Assert.Null(thrown);
                Assert.Equal("Bluetooth", Get<Button>(view, "bluetoothButton").Text);
            }
            finally
            {
                Application.ThreadException -= record;
                Environment.SetEnvironmentVariable("BLUETOOTH_DEVICES", devices);
            }
        }

        [Fact]
        public void BluetoothDeviceIsConnectedAgainAtStart()
        {
            view.Close();
            StoredSettings.INSTANCE.BluetoothDevice = "BluetoothLE#dalbetor-le";
            StoredSettings.INSTANCE.Save();
            // The new view must connect the saved LE device by itself within 5 s; the only TCP
            // line expected is its ident. Dispose closes this new view.
            view = new MainView();
            view.Show();
            for (int i = 0; i < 50 && Get<Button>(view, "bluetoothButton").Text != "DalbeTor LE"; i++) Pump(100);
            Assert.Equal("DalbeTor LE", Get<Button>(view, "bluetoothButton").Text);
            Eventually(() => Assert.Equal(new[] { "tcp: ident" }, Tcp()));
        }

        [Fact]
        public void RemoteSpeedArrivesThroughTheListenerWrongPasswordIsRefused()
        {
            ConnectDevice();
            // Nothing listens yet: connecting and the speed fail, and the same speed goes out once connected.
            IPConnector remote = new IPConnector("A", "127.0.0.1", 4712, "geheim");
            // With nothing listening yet, both calls report failure.
            Assert.False(remote.connect());
            Assert.False(remote.setSpeed(7));
            view.startListening(4712, "geheim");
            Pump(300);
            IPConnector wrong = new IPConnector("A", "127.0.0.1", 4712, "falsch");
            // The wrong password still gets a TCP connection, but its speed 9 must never reach the
            // device, since only 7 and 4 are expected.
            Assert.True(wrong.connect());
            wrong.setSpeed(9);
            Assert.True(remote.connect());
            remote.setSpeed(7);
            Pump(100);
            remote.setSpeed(4);
            Eventually(() => Assert.Equal(new[] { 7, 4 }, Speeds()));

            view.stopListening();
            // Once listening stops, speed 11 must not arrive even after 300 ms.
            remote.setSpeed(11);
            Pump(300);
            Assert.Equal(new[] { 7, 4 }, Speeds());
        }

        // Instance B in its own domain (the active connector is static): the saved device, connected as "Verbinden" does.
        static void SavedRemoteDeviceSendsSpeed()
        {
            // Settings are loaded anew inside domain B from the stored configuration.
            StoredSettings.INSTANCE = new StoredSettings(new Properties.Settings());
            IPConnector saved = new IPConnector(("A~127.0.0.1~" + AppDomain.CurrentDomain.GetData("port") + "~geheim").Split('~'));
            // The Options dialog is open a while before "Verbinden": the loaded device's connection outlives collections.
            GC.Collect();
            // The status callback ignores every report; only the speed reaching the listener is
            // checked.
            ConnectionManager manager = new ConnectionManager((status, port, abort) => { }, null, null);
            manager.AddConnection(saved);
            manager.SetSpeed(5);
        }

        [Fact]
        public void SavedRemoteDeviceDrivesTheListenerAfterARestart()
        {
            ConnectDevice();
            // Takes the first port from 4713 upward that can be bound on all addresses. First
            // throws if none of the 100 is free.
            int port = Enumerable.Range(4713, 100).First(p =>
            {
                System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Any, p);
                try { free.Start(); free.Stop(); return true; } catch { return false; }
            });
            view.startListening(port, "geheim");
            Pump(300);
            // Domain B gets this domain's setup, so it loads the same assemblies and
            // configuration.
            AppDomain instanceB = AppDomain.CreateDomain("B", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                instanceB.SetData("port", port);
                // DoCallBack needs a static method without captured state; the port travels
                // through SetData and GetData instead.
                instanceB.DoCallBack(SavedRemoteDeviceSendsSpeed);
                Eventually(() => Assert.Equal(new[] { 5 }, Speeds()));
            }
            finally
            {
                // Unloaded in finally, so domain B does not outlive the test even when the
                // assertion fails.
                AppDomain.Unload(instanceB);
            }
        }
    }
}
