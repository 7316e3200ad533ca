namespace WelviTor
{
    using Windows.Devices.Enumeration;

    /// <summary>
    /// A Bluetooth device as the search lists it.
    /// </summary>
    public class BluetoothDeviceDisplay
    {
        private DeviceInformation info;

        public BluetoothDeviceDisplay(DeviceInformation info)
        {
            this.info = info;
        }

        public string Id
        {
            get { return this.info.Id; }
        }

        public override string ToString()
        {
            return this.info.Name;
        }
    }
}
