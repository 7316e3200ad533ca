// Stand-in for the Windows Bluetooth APIs (RFCOMM service of a paired device and GATT of an LE
// device). Both lead to the TCP endpoint that BLUETOOTH_DEVICES names for the device (see
// Enumeration.cs): RFCOMM through a StreamSocket, GATT as the DalbeTor service 0000abf0 whose
// characteristic 0000abf1 writes to the connection and 0000abf2 notifies what arrives from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Networking;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth
{
    public enum BluetoothCacheMode { Cached, Uncached }

    public class BluetoothLEDevice : IDisposable
    {
        private readonly string endpoint;
        private readonly List<TcpClient> connections = new List<TcpClient>();

        private BluetoothLEDevice(string endpoint)
        {
            this.endpoint = endpoint;
        }

        public static Task<BluetoothLEDevice> FromIdAsync(string id)
        {
            DeviceInformation info = DeviceInformation.Known().FirstOrDefault(d => d.Id == id && id.StartsWith("BluetoothLE#"));
            return Task.FromResult(info == null ? null : new BluetoothLEDevice(info.Endpoint));
        }

        /// <summary>
        /// This stub ignores the cache mode and opens a new TCP connection on every call. On
        /// Windows, Uncached reads the services from the device, and Cached may answer from the
        /// system cache.
        /// </summary>
        public Task<GattDeviceServicesResult> GetGattServicesAsync(BluetoothCacheMode mode)
        {
            return Task.Run(() =>
            {
                string[] hostPort = endpoint.Split(':');
                try
                {
                    TcpClient client = new TcpClient(hostPort[0], int.Parse(hostPort[1]));
                    lock (connections) connections.Add(client);
                    return new GattDeviceServicesResult(GattCommunicationStatus.Success, new[] { new GattDeviceService(client.GetStream()) });
                }
                catch (SocketException)
                {
                    return new GattDeviceServicesResult(GattCommunicationStatus.Unreachable, new GattDeviceService[0]);
                }
            });
        }

        // Ends the GATT session: the connections of its services are closed.
        public void Dispose()
        {
            lock (connections) connections.ForEach(c => c.Close());
        }
    }
}

namespace Windows.Devices.Bluetooth.Rfcomm
{
    public class RfcommDeviceService
    {
        public HostName ConnectionHostName { get; private set; }
        public string ConnectionServiceName { get; private set; }

        public static Task<RfcommDeviceService> FromIdAsync(string id)
        {
            DeviceInformation info = DeviceInformation.Known().FirstOrDefault(d => d.Id == id && id.StartsWith("Bluetooth#"));
            if (info == null || !info.Pairing.IsPaired)
            {
                return Task.FromResult<RfcommDeviceService>(null);
            }
            string[] hostPort = info.Endpoint.Split(':');
            return Task.FromResult(new RfcommDeviceService { ConnectionHostName = new HostName(hostPort[0]), ConnectionServiceName = hostPort[1] });
        }
    }
}

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattCommunicationStatus { Success, Unreachable }

    public enum GattClientCharacteristicConfigurationDescriptorValue { None, Notify }

    public class GattDeviceServicesResult
    {
        public GattCommunicationStatus Status { get; }
        public IReadOnlyList<GattDeviceService> Services { get; }

        internal GattDeviceServicesResult(GattCommunicationStatus status, IReadOnlyList<GattDeviceService> services)
        {
            Status = status;
            Services = services;
        }
    }

    public class GattCharacteristicsResult
    {
        public GattCommunicationStatus Status { get; } = GattCommunicationStatus.Success;
        public IReadOnlyList<GattCharacteristic> Characteristics { get; internal set; }
    }

    public class GattDeviceService
    {
        public Guid Uuid { get; } = new Guid("0000abf0-0000-1000-8000-00805f9b34fb");
        private readonly GattCharacteristic write, notify;

        internal GattDeviceService(Stream stream)
        {
            write = new GattCharacteristic(new Guid("0000abf1-0000-1000-8000-00805f9b34fb"), stream);
            notify = new GattCharacteristic(new Guid("0000abf2-0000-1000-8000-00805f9b34fb"), stream);
            new Thread(() =>
            {
                byte[] buf = new byte[20];
                int n;
                try
                {
                    while ((n = stream.Read(buf, 0, buf.Length)) > 0)
                    {
                        notify.Notify(buf.Take(n).ToArray());
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public Task RequestAccessAsync()
        {
            return Task.FromResult(0);
        }

        public Task<GattCharacteristicsResult> GetCharacteristicsAsync(BluetoothCacheMode mode)
        {
            return Task.FromResult(new GattCharacteristicsResult { Characteristics = new[] { write, notify } });
        }
    }

    public class GattCharacteristic
    {
        public Guid Uuid { get; }
        private readonly Stream stream;
        private bool notifying;
        public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;

        internal GattCharacteristic(Guid uuid, Stream stream)
        {
            Uuid = uuid;
            this.stream = stream;
        }

        internal void Notify(byte[] value)
        {
            if (notifying)
            {
                ValueChanged?.Invoke(this, new GattValueChangedEventArgs { CharacteristicValue = new Windows.Storage.Streams.Buffer(value) });
            }
        }

        public Task<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue value)
        {
            // This stub always reports Success without contacting anything. On Windows the
            // descriptor write goes to the device and can fail.
            notifying = value == GattClientCharacteristicConfigurationDescriptorValue.Notify;
            return Task.FromResult(GattCommunicationStatus.Success);
        }

        public AsyncOperation<GattWriteResult> WriteValueWithResultAsync(IBuffer value)
        {
            return new AsyncOperation<GattWriteResult>(Task.Run(() =>
            {
                lock (stream) stream.Write(value.Data, 0, value.Data.Length);
                return new GattWriteResult();
            }));
        }
    }

    public class GattValueChangedEventArgs
    {
        public IBuffer CharacteristicValue { get; internal set; }
    }

    /// <summary>
    /// This stub carries no Status or ProtocolError, unlike the GattWriteResult of Windows.
    /// </summary>
    public class GattWriteResult { }
}
