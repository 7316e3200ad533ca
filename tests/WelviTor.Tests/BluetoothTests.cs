/*
 * Tests UWPBluetoothClassicConnector against a loopback TCP listener that BLUETOOTH_DEVICES
 * presents as a paired classic device. A connector made from the name alone must fail bcconnect
 * and stay invalid. The one from FromDeviceInfo must be valid, fail its first ident and pass the
 * second.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlnoVex.connector;
using Windows.Devices.Enumeration;
using Xunit;

namespace AlnoVex.Tests
{
    public class BluetoothTests
    {
        [Fact]
        public async Task ClassicDeviceWithoutServiceIsNotConnectedOneThatAnswersLateIsIdentified()
        {
            // A classic device of this test that answers only the second ident request, and only after the 500 ms
            // that the connector waits before it reads.
            TcpListener device = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint
            // when the variable is set.
            device.Start();
            Task answering = Task.Run(() =>
            {
                using (TcpClient client = device.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    int asked = 0, b;
                    while ((b = stream.ReadByte()) >= 0)
                    {
                        // Counts every 'A' byte received; only the second one gets an answer, and
                        // only after a 750 ms pause.
                        if (b == 'A' && ++asked == 2)
                        {
                            Thread.Sleep(750);
                            stream.Write(Encoding.ASCII.GetBytes("DalbeTor"), 0, 8);
                        }
                    }
                }
            });
            string devices = Environment.GetEnvironmentVariable("BLUETOOTH_DEVICES");
            // The entry has the fields id, name and host:port, pointing the id "Bluetooth#spaet"
            // at the listener.
            Environment.SetEnvironmentVariable("BLUETOOTH_DEVICES", "Bluetooth#spaet,Spät,127.0.0.1:" + ((IPEndPoint)device.LocalEndpoint).Port);
            try
            {
                DeviceInformation info = await DeviceInformation.CreateFromIdAsync("Bluetooth#spaet");
                UWPBluetoothClassicConnector unresolved = new UWPBluetoothClassicConnector(info.Name);
                Assert.False(await unresolved.bcconnect(info));
                Assert.False(unresolved.valid());

                UWPBluetoothClassicConnector connector = await UWPBluetoothClassicConnector.FromDeviceInfo(info);
                Assert.True(connector.valid());
                Assert.False(connector.ident());
                Assert.True(connector.ident());
                connector.Close();
            }
            finally
            {
                // Restores the previous value, including null, so other tests still see their own
                // emulated devices.
                Environment.SetEnvironmentVariable("BLUETOOTH_DEVICES", devices);
                device.Stop();
            }
        }
    }
}
