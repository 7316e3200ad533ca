// Stand-in for the Windows device enumeration (Windows.Devices.Enumeration) and the other Windows
// namespaces that WelviTor names. The Bluetooth devices that exist come from the environment
// variable BLUETOOTH_DEVICES: entries "id,name,host:port" separated by ';', where the id starts
// with "Bluetooth#" (classic, RFCOMM) or "BluetoothLE#" (LE, GATT) and host:port is where the
// device is reached over TCP (the DalbeTor device stand-in).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Windows.Devices.Enumeration
{
    public class DeviceInformation
    {
        public string Id { get; private set; }
        public string Name { get; private set; }
        public DeviceInformationPairing Pairing { get; } = new DeviceInformationPairing();
        internal string Endpoint;

        internal static List<DeviceInformation> Known()
        {
            var list = new List<DeviceInformation>();
            foreach (string entry in (Environment.GetEnvironmentVariable("BLUETOOTH_DEVICES") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = entry.Split(',');
                list.Add(new DeviceInformation { Id = f[0], Name = f[1], Endpoint = f[2] });
            }
            return list;
        }

        public static Task<IReadOnlyList<DeviceInformation>> FindAllAsync()
        {
            return Task.FromResult<IReadOnlyList<DeviceInformation>>(Known());
        }

        public static Task<DeviceInformation> CreateFromIdAsync(string id)
        {
            DeviceInformation info = Known().FirstOrDefault(d => d.Id == id);
            if (info == null)
            {
                throw new ArgumentException("Element not found: " + id);
            }
            return Task.FromResult(info);
        }
    }

    public class DeviceInformationPairing
    {
        public bool IsPaired { get; internal set; }
        public DeviceInformationCustomPairing Custom { get; }

        public DeviceInformationPairing()
        {
            Custom = new DeviceInformationCustomPairing(this);
        }
    }

    public class DeviceInformationCustomPairing
    {
        private readonly DeviceInformationPairing pairing;

        internal DeviceInformationCustomPairing(DeviceInformationPairing pairing)
        {
            this.pairing = pairing;
        }

        public Task<bool> PairAsync(DevicePairingKinds kinds, DevicePairingProtectionLevel level)
        {
            pairing.IsPaired = true;
            return Task.FromResult(true);
        }
    }

    public class DevicePairingRequestedEventArgs
    {
        public DevicePairingKinds PairingKind { get; }
        public void Accept(string pin) { }
        public Windows.Foundation.Deferral GetDeferral() { return new Windows.Foundation.Deferral(); }
    }

    [Flags]
    public enum DevicePairingKinds { ProvidePin = 4, ShowPinAndConfirm = 16 }

    public enum DevicePairingProtectionLevel { Encryption = 2 }
}

namespace Windows.Devices.Radios
{
    // Named by a using in MainView only.
    public enum RadioState { }
}

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public enum AsyncStatus { Started, Completed, Error = 3 }

    public class Deferral
    {
        public void Complete() { }
    }

    // An operation that runs on a task and is polled by Status, as the connectors poll it.
    public class AsyncOperation<T>
    {
        private readonly Task<T> task;

        public AsyncOperation(Task<T> task)
        {
            this.task = task;
        }

        public AsyncStatus Status
        {
            get { return !task.IsCompleted ? AsyncStatus.Started : task.IsFaulted ? AsyncStatus.Error : AsyncStatus.Completed; }
        }

        public T GetResults()
        {
            return task.GetAwaiter().GetResult();
        }
    }
}
