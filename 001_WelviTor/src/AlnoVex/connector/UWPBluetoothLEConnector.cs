/*
 * Talks to a Bluetooth LE device over one GATT service: commands are written to one characteristic
 * and replies come back as notifications on another. bcconnect looks the device up by id, picks
 * both characteristics by UUID prefix and subscribes to notifications, so it must run before any
 * Write, Read, setSpeed or writeFlash. The notification handler appends incoming ASCII to the
 * shared message field, which Read clears, fills by sending a one-character command and then
 * returns after a fixed wait. Speed changes and flash bytes are single-byte writes that block the
 * caller until the write finishes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Runtime.InteropServices.WindowsRuntime;

using Windows.Devices.Enumeration;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Security.Cryptography;

namespace AlnoVex.connector
{
    public class UWPBluetoothLEConnector: Connector
    {
        /// <summary>
        /// Holds the device id given to BluetoothLEDevice.FromIdAsync, not a hardware address.
        /// </summary>
        private string address = null;
        private bool detected = false;

        /// <summary>
        /// These are prefixes matched with StartsWith against Guid.ToString(), which gives
        /// lowercase hex, so a UUID such as 0000abf0-0000-1000-8000-00805f9b34fb matches
        /// service_guid; the abf1 characteristic is written to and the abf2 one sends replies.
        /// </summary>
        private string service_guid = "0000abf0";
        private string char_guid_data_rec = "0000abf1";
        private string char_guid_data_notif = "0000abf2";

        private GattCharacteristic writeCharacteristic;
        private GattCharacteristic readCharacteristic;
        private BluetoothLEDevice bluetoothLeDevice = null;

        /// <summary>
        /// Lets AddValueChangedHandler attach the handler at most once and lets
        /// ClearBluetoothLEDeviceAsync detach only what was attached.
        /// </summary>
        private bool subscribedForNotifications = false;

        private readonly int E_BLUETOOTH_ATT_WRITE_NOT_PERMITTED = unchecked((int)0x80650003);
        private readonly int E_BLUETOOTH_ATT_INVALID_PDU = unchecked((int)0x80650004);
        private readonly int E_ACCESSDENIED = unchecked((int)0x80070005);
        private readonly int E_DEVICE_NOT_AVAILABLE = unchecked((int)0x800710df); // HRESULT_FROM_WIN32(ERROR_DEVICE_NOT_AVAILABLE)


        public UWPBluetoothLEConnector(string name, string id) : base(name)
        {
            address = id;
        }

        private async Task<bool> ClearBluetoothLEDeviceAsync()
        {
            if (subscribedForNotifications)
            {
                // The handler leaves the old characteristic even when the device is lost and the
                // write below fails, so that the next characteristic gets it again.
                readCharacteristic.ValueChanged -= Characteristic_ValueChanged;
                subscribedForNotifications = false;
                // Clear the CCCD on the remote device so it stops sending notifications
                await readCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(
                        GattClientCharacteristicConfigurationDescriptorValue.None);
            }
            return true;
        }

        /// <summary>
        /// Shared by the notification handler and Read: it holds the text of every notification
        /// received since Read last cleared it.
        /// </summary>
        private string message = "";

        private async void Characteristic_ValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            // BT_Code: An Indicate or Notify reported that the value has changed.
            byte[] data;
            CryptographicBuffer.CopyToByteArray(args.CharacteristicValue, out data);

            // A reply may arrive split over several notifications; appending joins the pieces in
            // arrival order.
            message += System.Text.Encoding.ASCII.GetString(data);
        }

        private void AddValueChangedHandler()
        {

            if (!subscribedForNotifications)
            {
                readCharacteristic.ValueChanged += Characteristic_ValueChanged;
                subscribedForNotifications = true;
            }

        }

        public async Task<bool> bcconnect()
        {


            // The old subscription and device are dropped first, so calling bcconnect again does
            // not stack handlers on a stale characteristic.
            await ClearBluetoothLEDeviceAsync();
            bluetoothLeDevice?.Dispose();

            try
            {
                // Both a null result and the device-not-available error end the connection attempt
                // with false.
                bluetoothLeDevice = await BluetoothLEDevice.FromIdAsync(address);
                if (bluetoothLeDevice == null)
                {
                    return false;
                }
            }
            catch (Exception ex) when (ex.HResult == E_DEVICE_NOT_AVAILABLE)
            {
                return false;
            }

            if (bluetoothLeDevice != null)
            {

                // BT_Code: GattServices returns list of services offered by device.
                GattDeviceServicesResult result = await bluetoothLeDevice.GetGattServicesAsync(BluetoothCacheMode.Uncached);
                if (result.Status == GattCommunicationStatus.Success)
                {
                    var services = result.Services;
                    foreach (GattDeviceService service in services)
                    {

                        // Every matching service is searched, so characteristics found in a later
                        // matching service replace those from an earlier one.
                        if (service.Uuid.ToString().StartsWith(service_guid))
                        {

                            IReadOnlyList<GattCharacteristic> characteristics = null;

                            try
                            {

                                // Request access to the device.
                                await service.RequestAccessAsync();

                                // BT_Code: Get all the child characteristics of a service. Use the cache mode to specify uncached characterstics only 
                                // and the new Async functions to get the characteristics of unpaired devices as well. 
                                var res = await service.GetCharacteristicsAsync(BluetoothCacheMode.Uncached);
                                // A failed characteristic query or any exception from the access
                                // request aborts the whole attempt with false, without calling
                                // base.connect.
                                if (res.Status == GattCommunicationStatus.Success)
                                {
                                    characteristics = res.Characteristics;
                                }
                                else
                                {
                                    return false;

                                }
                            }
                            catch (Exception)
                            {
                                return false;
                            }

                            foreach (GattCharacteristic characteristic in characteristics)
                            {

                                if (characteristic.Uuid.ToString().StartsWith(char_guid_data_rec))
                                {
                                    writeCharacteristic = characteristic;
                                }

                                if (characteristic.Uuid.ToString().StartsWith(char_guid_data_notif))
                                {
                                    readCharacteristic = characteristic;
                                }


                            }

                            try
                            {
                                var notify_res = await readCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify);
                                // The handler is attached only once the device accepts the Notify
                                // setting; without it no reply reaches message and Read returns an
                                // empty string.
                                if (notify_res == GattCommunicationStatus.Success)
                                {
                                    AddValueChangedHandler();
                                }
                            }
                            catch (UnauthorizedAccessException)
                            {
                                // This usually happens when a device reports that it support indicate, but it actually doesn't.
                            }
                        }

                    }

                }

                // Reached even when no service matched, in which case this call sets neither
                // characteristic.
                return base.connect();
            }
            return false;
        }

        ~UWPBluetoothLEConnector()
        {
            Close();
        }

        /// <summary>
        /// Only the write characteristic counts, so a connection without notifications is still
        /// valid although Read gets nothing back.
        /// </summary>
        public override bool valid()
        {
            return writeCharacteristic != null;
        }

        public override bool writeFlash(byte value)
        {


            byte[] buf = { value };

            try
            {
                if (writeCharacteristic != null)
                {
                    var asyncResult = writeCharacteristic.WriteValueWithResultAsync(buf.AsBuffer());
                    // The caller's thread blocks, checking every 100 ms, until the write leaves
                    // Started; GetResults then throws for a failed or cancelled write, which the
                    // catch turns into false.
                    while (asyncResult.Status == Windows.Foundation.AsyncStatus.Started)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                    System.Threading.Thread.Sleep(50);
                    asyncResult.GetResults();
                }

                Console.WriteLine("writing flash: " + value);
                return true;
            }
            catch (Exception exp)
            {

                Console.WriteLine("Error writing flash: " + exp.Message);
                return false;

            }
        }

        public override void Write(string value)
        {
            // The whole string goes out as one write with no terminator; characters outside ASCII
            // are encoded as '?'.
            byte[] buf = System.Text.ASCIIEncoding.ASCII.GetBytes(value);


            if (writeCharacteristic != null)
            {
                var asyncResult = writeCharacteristic.WriteValueWithResultAsync(buf.AsBuffer());
                while (asyncResult.Status == Windows.Foundation.AsyncStatus.Started)
                {
                    System.Threading.Thread.Sleep(100);
                }
                System.Threading.Thread.Sleep(50);
                asyncResult.GetResults();
            }



        }
        public override string Read(char key)
        {
            // The reply is whatever notifications arrive within the fixed 1000 ms after the key is
            // sent; anything later lands in message and is wiped by the next Read.
            message = "";
            Write(key.ToString());
            System.Threading.Thread.Sleep(1000);
            return message;
        }

        public override bool ident()
        {
            try
            {


                // detected is never reset here, so after one matching reply a later mismatch still
                // returns true and IsDetected stays true.
                if (Read('A').Equals("DalbeTor")) detected = true;
                return detected;





            }
            catch (Exception e)
            {
                Close();
                Console.WriteLine("Could not get ident " + e.Message);
                return false;
            }



        }

        public override bool IsDetected()
        {
            // Depends only on the ident result, not on whether the device is still connected.
            return detected;
        }

        public override bool setSpeed(int speed)
        {
            int previous = getSpeed();
            if (base.setSpeed(speed))
            {
                if (writeCharacteristic == null) return false;


                try
                {
                    // The speed is sent as one letter: 1 becomes 97 ('a'), 15 becomes 111 ('o'),
                    // and 0 is sent as 'p' instead of 96.
                    byte buffer = (byte)((speed) + 96);
                    if (speed == 0) buffer = (byte)'p';
                    byte[] buf = { buffer };

                    var asyncResult = writeCharacteristic.WriteValueWithResultAsync(buf.AsBuffer());
                    // Checks every 1 ms, so a speed change blocks only briefly past the write's
                    // completion.
                    while (asyncResult.Status == Windows.Foundation.AsyncStatus.Started)
                    {
                        System.Threading.Thread.Sleep(1);
                    }

                    asyncResult.GetResults();

                    return true;
                }
                catch (Exception exp)
                {
                    Console.WriteLine("Could not set speed " + speed + " : " + exp.Message);
                    // Not sent: the same speed may be tried again.
                    base.setSpeed(previous);
                    return false;
                }




            }
        
            else return false;


        }

        public override void Close()
        {
            try
            {
                // Speed 0 is sent before the device is released; ClearBluetoothLEDeviceAsync is
                // not awaited, so only its part before the descriptor write is sure to have run,
                // and any error here is discarded.
                setSpeed(0);
                ClearBluetoothLEDeviceAsync();
                bluetoothLeDevice?.Dispose();
            }
            catch
            {

            }
        }

        public override ConnectionType getConnType()
        {
            return ConnectionType.TYPE_UWP_LE;
        }

        public override bool supportsFlashing()
        {
            return true;
        }

        public static async Task<UWPBluetoothLEConnector> FromDeviceInfo(Windows.Devices.Enumeration.DeviceInformation di)
        {
            // The connector is returned even when bcconnect reports false; callers can tell from
            // valid().
            UWPBluetoothLEConnector result = new UWPBluetoothLEConnector(di.Name, di.Id);
            await result.bcconnect();
            return result;

        }
    }
}
