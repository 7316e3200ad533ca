/*
 * Tests ConnectionManager against port files it finds in a folder by a name pattern. It lists them
 * with a final "Nicht verbunden" entry and selects and stores the detected device. It reports each
 * connection attempt through the status callback and passes speeds and flashed sequences to the
 * device, whose log is compared at the end.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace AlnoVex.Tests
{
    public class SerialDeviceTests
    {
        /// <summary>
        /// Each entry joins the status, port and abort flag with spaces, so the tests compare whole
        /// lines.
        /// </summary>
        List<string> status = new List<string>();

        ConnectionManager Manager(string folder, string pattern)
        {
            // Fresh settings go in first, because updateComPorts stores the chosen port in
            // StoredSettings.INSTANCE.
            StoredSettings.Init(new WelviTor.Properties.Settings());
            return new ConnectionManager((s, port, abort) => status.Add(s + " " + port + " " + abort), folder, pattern);
        }

        [Fact]
        public void FindsIdentifiesAndDrivesTheDevice()
        {
            ConnectionManager cm = Manager(StandIns.Ports, "tty*");
            // Entries logged before this point are skipped; only those after this count are
            // compared at the end.
            int logged = StandIns.DeviceLog(0).Count;
            int selected;
            List<Connector> ports = cm.updateComPorts(null, out selected);
            Assert.Equal(new[] { Path.Combine(StandIns.Ports, "ttyDalbeTor"), "Nicht verbunden" }, ports.Select(c => c.ToString()));
            Connector device = ports[selected];
            Assert.True(device.IsDetected());
            Assert.Equal(device.ToString(), StoredSettings.INSTANCE.Port);

            cm.AddConnection(device);
            Assert.Equal("STATUS_OK_CONTROL_RECOGNIZED " + device + " False", status.Last());
            cm.SetSpeed(5);
            cm.SetSpeed(15);
            Assert.Equal(15, cm.GetSpeed());

            RecordingUI ui = new RecordingUI { manager = cm };
            Sequence s = new Sequence(400, 150, ui);
            s.mouseDown(0, 100);
            s.mouseMove(16, 70);
            // A second mouseDown starts a new drag without a mouseUp, which draws the same two
            // segments as SequenceTests.
            s.mouseDown(36, 100);
            s.mouseMove(44, 50);
            s.sequenceDuration = 3;
            Assert.True(cm.connectorSupportsFlashing());
            s.WriteEEProm(SequenceInfo.SequenceSlot.SEQUENCE_SLOT_2);
            Assert.True(ui.closed.WaitOne(5000));
            // The flashed bytes match the device log below: header 0x31, then segments 0x33, 0x01
            // and 0x52.
            Assert.Equal(new byte[] { 0xab, 0x31, 0x33, 0x01, 0x52, 0x00 }, ui.flash.ToArray());
            Assert.Equal(5, ui.progress);
            cm.CloseActive();

            // The final speed 0 entry follows CloseActive.
            StandIns.Eventually(() => Assert.Equal(new[] { "serial: ident", "serial: speed 5", "serial: speed 15", "serial: slot 2", "serial: header 0x31",
                "serial: segment 0x33", "serial: segment 0x01", "serial: segment 0x52", "serial: end of slot 2", "serial: speed 0" },
                StandIns.DeviceLog(logged)));
        }

        [Fact]
        public void PortThatCannotBeUsedIsReported()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // An empty regular file is listed as a serial port but fails detection, so the
            // selection falls back to the last entry.
            File.WriteAllText(Path.Combine(folder, "ttyNone"), "");
            ConnectionManager cm = Manager(folder, null);
            int selected;
            List<Connector> ports = cm.updateComPorts(null, out selected);
            Assert.Equal("Nicht verbunden", ports[selected].ToString());
            Connector broken = ports.Single(c => c.getConnType() == Connector.ConnectionType.TYPE_SERIAL);
            Assert.False(broken.IsDetected());

            cm.AddConnection(broken);
            Assert.Equal("STATUS_UNAVAILABLE " + broken + " True", status.Last());
            // Passing null reports port-open issues, still naming the last port tried, and the
            // speed stays 0.
            cm.AddConnection(null);
            Assert.Equal("STATUS_PORT_OPEN_ISSUES " + broken + " True", status.Last());
            Assert.Equal(0, cm.GetSpeed());
        }
    }
}
