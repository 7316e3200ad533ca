using System;

namespace AlnoVex
{
    // Storage of settings, implement this class to take control of storing 
    // and loading settings. Subclass will need to call the save() method when 
    // the settings are changed.
    public interface SettingStorage
    {
        // Sound setting upper
        String SoundUpperSetting { get; set; }
        // Sound setting lower
        String SoundLowerSetting { get; set; }
        // Remote devices setting
        String RemoteDevicesSetting { get; set; }
        // Bluetooth device
        String BluetoothDevice { get; set; }
        // Bluetooth type
        int BluetoothType { get; set; }
        // Local port
        String LocalPort { get; set; }
        // Local password
        String LocalPassword { get; set; }

        // Invoked by libnobra when the information has been changed.
        void Save();

        // Remote devices
        String RemoteDevices { get; set; }
        // Port
        String Port { get; set; }
        // Show COM ports
        bool ShowComPorts { get; set; }
    }
}
