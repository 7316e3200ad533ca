/*
 * Gives typed access to named entries in an application settings store, turning lists into
 * delimited strings and back. Init creates the single shared INSTANCE that the rest of the program
 * reads, such as the port name used by the connection code, so it must run before those reads.
 * Values change only in memory until Save persists them, and a failed save is ignored.
 */
using AlnoVex.audio;
using System;
using System.Collections.Generic;
using System.Configuration;

namespace AlnoVex
{
    public class StoredSettings
    {
        ApplicationSettingsBase storage;
        /// <summary>
        /// Null until Init runs.
        /// </summary>
        public static StoredSettings INSTANCE;

        public StoredSettings(ApplicationSettingsBase storage)
        {
            this.storage = storage;
        }
        /// <summary>
        /// Stores the values as "a;b;c;", with a trailing separator.
        /// </summary>
        void setLimits(bool upper, int[] values)
        {
            string storage_format = "";
            for (int i = 0; i < values.Length; i++)
            {
                storage_format += values[i] + ";";
            }
            if (upper)
            {
                storage["SoundUpperSetting"] = storage_format;
            }
            else
            {
                storage["SoundLowerSetting"] = storage_format;
            }
        }
        /// <summary>
        /// Uses the default for every entry when the stored count differs from Sound.NUM_FREQUENCY,
        /// and for a single entry when it does not parse. Empty parts are dropped before counting.
        /// With three frequencies, "10;x;30;" gives 10, the default, and 30.
        /// </summary>
        Int32[] getLimits(bool upper)
        {
            int defaultVal = upper ? Sound.SOUND_UPPER_DEFAULT : Sound.SOUND_LOWER_DEFAULT;
            string unserialized;
            if (upper)
            {
                unserialized = (string)storage["SoundUpperSetting"];
            }
            else
            {
                unserialized = (string)storage["SoundLowerSetting"];
            }
            string[] parts = unserialized.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            Int32[] limit;
            if (parts.Length != Sound.NUM_FREQUENCY)
            {
                limit = new Int32[Sound.NUM_FREQUENCY];
                for (int i = 0; i < limit.Length; i++)
                {
                    limit[i] = defaultVal;
                }
            }
            else
            {
                limit = new Int32[parts.Length];
                for (int i = 0; i < parts.Length; i++)
                {
                    int val;
                    if (Int32.TryParse(parts[i], out val))
                    {
                        limit[i] = val;
                    }
                    else
                    {
                        limit[i] = defaultVal;
                    }
                }

            }
            return limit;

        }
        public int[] SoundUpper
        {
            get { return getLimits(true); }
            set { setLimits(true, value); }
        }
        public int[] SoundLower
        {
            get { return getLimits(false); }
            set { setLimits(false, value); }
        } 

        /// <summary>
        /// Devices are separated by '+' and their fields by '~'. The getter keeps only devices with
        /// at least four fields, so the empty piece before the setter's leading '+' is skipped.
        /// Each get builds a new list, so changing that list does not change the store unless it is
        /// assigned back.
        /// </summary>
        public List<IPConnector> IPConnectors
        {
            get
            {
                string[] devices = ((string)storage["RemoteDevices"]).Split("+".ToCharArray());
                List<IPConnector> conList = new List<IPConnector>();
                for (int i = 0; i < devices.Length; i++)
                {
                    string[] values = devices[i].Split("~".ToCharArray());
                    if (values.Length > 3)
                    {
                        conList.Add(new IPConnector(values));
                    }
                }
                return conList;
            }
            set
            {
                string storeIpHost = "";
                foreach (IPConnector d in value)
                {
                    storeIpHost += "+" + d.formatString();
                }
                storage["RemoteDevices"] = storeIpHost;
            }
        }

        /// <summary>
        /// Any exception from the store is discarded, so a failed save leaves no trace.
        /// </summary>
        public void Save()
        {
            try
            {
                storage.Save();
            }
            catch (Exception){}
        }


        public String LocalPassword
        {
            get { return (String)storage["LocalPassword"]; }
            set { storage["LocalPassword"] = value; }
        }

        public String LocalPort
        {
            get { return (String)storage["LocalPort"]; }
            set { storage["LocalPort"] = value; }
        }

        public String BluetoothDevice
        {
            get { return (String)storage["BluetoothDevice"]; }
            set { storage["BluetoothDevice"] = value; }
        }

        /// <summary>
        /// Unboxed directly, so the stored entry must be an Int32.
        /// </summary>
        public Int32 BluetoothType
        {
            get { return (Int32)storage["BluetoothType"]; }
            set { storage["BluetoothType"] = value; }
        }

        public static void Init(ApplicationSettingsBase storage)
        {
            INSTANCE = new StoredSettings(storage);
        }

        public String Port
        {
            get { return (String)storage["Port"]; }
            set { storage["Port"] = value; }
        }

        public Boolean ShowComPorts
        {
            get { return (Boolean)storage["ShowComPorts"]; }
            set { storage["ShowComPorts"] = value; }
        }
    }
}
