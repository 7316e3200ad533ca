namespace WelviTor.Properties
{
    using System.Configuration;

    /// <summary>
    /// The user settings that StoredSettings keeps.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Mono writes a setting that still holds its default value as empty, which then reads
        /// back as "" instead of the default; setting each value once makes it write them all.
        /// </summary>
        public override void Save()
        {
            foreach (SettingsProperty property in this.Properties)
            {
                this[property.Name] = this[property.Name];
            }
            base.Save();
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SoundUpperSetting
        {
            get { return (string)this["SoundUpperSetting"]; }
            set { this["SoundUpperSetting"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SoundLowerSetting
        {
            get { return (string)this["SoundLowerSetting"]; }
            set { this["SoundLowerSetting"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string RemoteDevices
        {
            get { return (string)this["RemoteDevices"]; }
            set { this["RemoteDevices"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LocalPassword
        {
            get { return (string)this["LocalPassword"]; }
            set { this["LocalPassword"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("4711")]
        public string LocalPort
        {
            get { return (string)this["LocalPort"]; }
            set { this["LocalPort"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string BluetoothDevice
        {
            get { return (string)this["BluetoothDevice"]; }
            set { this["BluetoothDevice"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int BluetoothType
        {
            get { return (int)this["BluetoothType"]; }
            set { this["BluetoothType"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Port
        {
            get { return (string)this["Port"]; }
            set { this["Port"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ShowComPorts
        {
            get { return (bool)this["ShowComPorts"]; }
            set { this["ShowComPorts"] = value; }
        }
    }
}
