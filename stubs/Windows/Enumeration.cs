// Stand-in for the Windows device enumeration (Windows.Devices.Enumeration) and the other Windows
// namespaces that WelviTor names. The Bluetooth devices that exist come from the environment
// variable BLUETOOTH_DEVICES: entries "id,name,host:port" separated by ';', where the id starts
// with "Bluetooth#" (classic, RFCOMM) or "BluetoothLE#" (LE, GATT) and host:port is where the
// device is reached over TCP (the DalbeTor device stand-in). A classic device pairs when asked for
// its PIN and given one; until then it offers no RFCOMM service.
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
        public DeviceInformationPairing Pairing { get; private set; }
        internal string Endpoint;
        internal static HashSet<string> Paired = new HashSet<string>();

        internal static List<DeviceInformation> Known()
        {
            var list = new List<DeviceInformation>();
            foreach (string entry in (Environment.GetEnvironmentVariable("BLUETOOTH_DEVICES") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = entry.Split(',');
                list.Add(new DeviceInformation { Id = f[0], Name = f[1], Endpoint = f[2], Pairing = new DeviceInformationPairing(f[0]) });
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
        private readonly string id;
        public bool IsPaired { get { lock (DeviceInformation.Paired) return DeviceInformation.Paired.Contains(id); } }
        public DeviceInformationCustomPairing Custom { get; }

        internal DeviceInformationPairing(string id)
        {
            this.id = id;
            Custom = new DeviceInformationCustomPairing(id);
        }
    }

    public class DeviceInformationCustomPairing
    {
        private readonly string id;
        public event Windows.Foundation.TypedEventHandler<DeviceInformationCustomPairing, DevicePairingRequestedEventArgs> PairingRequested;

        internal DeviceInformationCustomPairing(string id)
        {
            this.id = id;
        }

        // The device asks for a PIN: pairing succeeds when the caller allows that kind and its
        // PairingRequested handler accepts with a PIN.
        public Task<bool> PairAsync(DevicePairingKinds kinds, DevicePairingProtectionLevel level)
        {
            DevicePairingRequestedEventArgs args = new DevicePairingRequestedEventArgs(DevicePairingKinds.ProvidePin);
            if ((kinds & DevicePairingKinds.ProvidePin) != 0)
            {
                PairingRequested?.Invoke(this, args);
            }
            if (args.Pin != null)
            {
                lock (DeviceInformation.Paired) DeviceInformation.Paired.Add(id);
            }
            return Task.FromResult(args.Pin != null);
        }
    }

    public class DevicePairingRequestedEventArgs
    {
        public DevicePairingKinds PairingKind { get; }
        internal string Pin;

        internal DevicePairingRequestedEventArgs(DevicePairingKinds kind)
        {
            PairingKind = kind;
        }

        public void Accept(string pin) { Pin = pin; }
        public Windows.Foundation.Deferral GetDeferral() { return new Windows.Foundation.Deferral(); }
    }

    [Flags]
    public enum DevicePairingKinds { ProvidePin = 4, ShowPinAndConfirm = 16 }

    public enum DevicePairingProtectionLevel { Encryption = 2 }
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
