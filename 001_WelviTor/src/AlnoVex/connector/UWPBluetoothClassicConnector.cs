using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Networking.Sockets;
using Windows.Devices.Bluetooth.Rfcomm;
using Windows.Networking;
using Windows.Storage.Streams;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using Windows.Devices.Bluetooth;

namespace AlnoVex.connector
{
    /// <summary>
    /// Connector that uses an RFCOMM serial port profile socket; the guid below is the standard
    /// serial port profile UUID.
    /// </summary>
    public class UWPBluetoothClassicConnector : Connector
    {
        private StreamSocket socket;
        private bool detected = false;

        public static Guid SERVICE_GUID = new Guid("00001101-0000-1000-8000-00805F9B34FB");
        private RfcommDeviceService comService;


        private DataWriter dataWriter;
        private DataReader dataReader;

        public static async Task<UWPBluetoothClassicConnector> FromDeviceInfo(Windows.Devices.Enumeration.DeviceInformation di)
        {


            // Pairing and resolving the RFCOMM service must finish before bcconnect, which only
            // connects when comService is set.
            UWPBluetoothClassicConnector result = new UWPBluetoothClassicConnector(di.Name);
            await result.initiateConnection(di);
            await result.bcconnect(di);
            return result;

        }

        public UWPBluetoothClassicConnector(string name) : base(name)
        {

        }

        public async Task<bool> bcconnect(Windows.Devices.Enumeration.DeviceInformation di)
        {
            // A connector that is reused closes its old socket before a new one is created.
            lock (this)
            {
                if (socket != null)
                {
                    socket.Dispose();
                    Close();
                }
                socket = new StreamSocket();
            }


            try
            {     
                if (comService != null)
                {
                    //Connect to the service (Can throw if the service is already in use by another app)
                    await socket.ConnectAsync(comService.ConnectionHostName, comService.ConnectionServiceName);

                    dataWriter = new DataWriter(socket.OutputStream);
                    dataReader = new DataReader(socket.InputStream);
                    // Partial mode lets LoadAsync complete with fewer bytes than requested, so
                    // Read does not block waiting for a full count.
                    dataReader.InputStreamOptions = InputStreamOptions.Partial;

                }

            }

            //Check error code and do something 
            catch (Exception ex) when (ex.HResult == unchecked((int)0x80070490))
            {

                return false;
            }
            catch (Exception ex) when (ex.HResult == unchecked((int)0x80072740))
            {
                return false;
            }



            // Also reached when comService is null, in which case no connection was made and the
            // base connect reports false, since valid() needs the writer.
            return base.connect();


        }

        /// <summary>
        /// Parses a colon-separated MAC as hex; for example "00:11:22:33:44:55" gives
        /// 0x001122334455.
        /// </summary>
        public static ulong MAC802DOT3(string macAddress)
        {

            return Convert.ToUInt64(macAddress.Replace(":", ""), 16);
        }

        private async void PairingRequestedHandler(Windows.Devices.Enumeration.DeviceInformationCustomPairing sender, Windows.Devices.Enumeration.DevicePairingRequestedEventArgs args)
        {

            // Only PIN-entry requests are answered, using a fixed PIN; other pairing kinds are
            // left untouched.
            if (args.PairingKind == Windows.Devices.Enumeration.DevicePairingKinds.ProvidePin)
            {
                var deferral = args.GetDeferral();

                String pin = "1234";

                if (!string.IsNullOrEmpty(pin))

                {
                    args.Accept(pin);
                }
                deferral.Complete();
            }

        }

        private string currentdataread = "";
        private Windows.Foundation.AsyncOperation<uint> pendingLoad;


        /// <summary>
        /// Receive data from the remote device
        /// </summary>
        /// <returns></returns>
        private Task<bool> ReceiveStringLoop(StreamReader reader)
        {
            return Task.Run(() =>
            {
                try
                {
                    int ch;
                    while ((ch = reader.Read()) >= 0)
                    {

                        try
                        {
                            currentdataread += ((char)ch).ToString();

                        }
                        catch (TimeoutException)
                        {

                        }

                        System.Threading.Thread.Sleep(125);
                    }
                }
                catch (Exception ex)
                {

                }
                return true;
            }
                );
        }

        /// <summary>
        /// Async Connect to server and automatically accept pairing and write to receive stream and write to send stream. 
        /// </summary>
        /// <param name="di"></param>
        /// <returns></returns>
        private async Task<bool> initiateConnection(Windows.Devices.Enumeration.DeviceInformation di)
        {
            Console.WriteLine("Pairing...");

            try
            {
                Console.WriteLine("Pairing and connection successfull");
                var pairing = di.Pairing;
                // Pairing is attempted only for devices that are not yet paired,
                // and its result is not checked; service lookup follows either
                // way. The device asks for its PIN, which the handler provides.
                if (!pairing.IsPaired)
                {
                    pairing.Custom.PairingRequested += PairingRequestedHandler;
                    await pairing.Custom.PairAsync(Windows.Devices.Enumeration.DevicePairingKinds.ProvidePin, Windows.Devices.Enumeration.DevicePairingProtectionLevel.Encryption);
                    pairing.Custom.PairingRequested -= PairingRequestedHandler;
                }

                comService = await RfcommDeviceService.FromIdAsync(di.Id);
            }
            catch (Exception ex)
            {
                lock (this)
                {
                    Close();
                    socket?.Dispose();
                    if (ex.HResult == unchecked((int)0x80004005))
                    {
                        // This HRESULT is escalated to the caller instead of being reported as false.
                        throw new Exception("Error code: 0x80004005: Please restart app and restart device.");

                    }

                    return false;
                }
            }


            // Always returns false, including on success; callers ignore the value.
            return false;
        }

        /// <summary>
        /// Closes the classic bluetooth RFCOMM connection (sets speed to 0)
        /// </summary>
        ~UWPBluetoothClassicConnector()
        {
            Close();
            if (socket != null) socket.Dispose();
        }



        public override bool valid()
        {
            return socket != null && dataWriter != null;
        }

        public override bool writeFlash(byte value)
        {
            try
            {
                Console.WriteLine("writing flash: " + value);
                System.Threading.Thread.Sleep(60);
                dataWriter.WriteByte(value);
                dataWriter.StoreAsync();

                System.Threading.Thread.Sleep(100);


                return true;

            } catch(Exception exp)
            {
                
                Console.WriteLine("Error writing flash: " + exp.Message);

                return false;


            }


          
        }

        public override void Write(string value)
        {
            byte[] buf = System.Text.ASCIIEncoding.ASCII.GetBytes(value);

            for (int i = 0; i < buf.Length; i++)
            {


                dataWriter.WriteByte(buf[i]);
                // Each byte is flushed on its own with a 50 ms gap, and a newline terminates the
                // command.
                dataWriter.StoreAsync();
                System.Threading.Thread.Sleep(50);

            }
            //send \n
            dataWriter.WriteByte(10);
            dataWriter.StoreAsync();


        }

        public override string Read(char key)
        {
            if (socket != null)
            {
                currentdataread = "";

                // The key byte is sent without a newline, unlike Write.
                System.Threading.Thread.Sleep(60);
                // A reply that came after an earlier read had ended is dropped first.
                dataReader.ReadString(dataReader.UnconsumedBufferLength);
                dataWriter.WriteByte((byte)key);
                dataWriter.StoreAsync();
                System.Threading.Thread.Sleep(500);

            }
            // The reply is read after a fixed 500 ms wait and holds at most what arrived by then,
            // up to 10 bytes requested. The read also runs when socket is null. A load that an
            // earlier read left pending takes this reply, as the reader allows one load at a time.
            if (pendingLoad == null || pendingLoad.Status != Windows.Foundation.AsyncStatus.Started) pendingLoad = dataReader.LoadAsync(10);
            System.Threading.Thread.Sleep(500);
            return dataReader.ReadString(dataReader.UnconsumedBufferLength);
        
        }

        public override bool ident()
        {
            try
            {


                if (Read('A').Equals("DalbeTor")) detected = true;
                return detected;




            } catch(Exception e)
            {
                Close();
                Console.WriteLine("Could not get ident " + e.Message);
                return false;
            }



        }

        public override bool IsDetected()
        {
            // Only counts as detected while a socket exists, so detection is lost after the socket
            // reference is cleared.
            return socket != null && detected;
        }

        public override bool setSpeed(int speed)
        {
            int previous = getSpeed();
            if (base.setSpeed(speed))
            {

                // Speeds 0 to 15 map to the bytes 'p' and 'a' through 'o'; anything else is
                // rejected before writing.
                if (speed < 0 || speed>15) return false;
                if (socket == null) return false;
                try
                {
                    char buffer = (char)((speed) + 96);
                    if (speed == 0) buffer = 'p';
                    dataWriter.WriteByte((byte)buffer);
                    // The flush is not awaited, so true means the byte was queued, not that it was
                    // delivered.
                    dataWriter.StoreAsync();

                    return true;
                }

                catch (Exception exp)
                {
                    Console.WriteLine("Could not set speed " + speed + " : " + exp.Message);
                    // Not sent: the same speed may be tried again.
                    base.setSpeed(previous);
                    return false;
                }



            } else

            return false;

            
        }
        public override void Close()
        {
            if (socket != null)
            {
                try
                {
                    // Stops the device first, while the writer is still usable; failures here are
                    // swallowed so that disposal still runs.
                    setSpeed(0);
                    if (dataWriter != null) dataWriter.Dispose();
                    if (dataReader != null) dataReader.Dispose();
                    socket.Dispose();
                }
                catch
                {

                }
                // Cleared so that valid() and IsDetected() report the closed connection.
                socket = null;
                dataWriter = null;
                dataReader = null;
                pendingLoad = null;
            }
        }

        public override ConnectionType getConnType()
        {
            return ConnectionType.TYPE_UWP_CLASSIC;
        }

        public override bool supportsFlashing()
        {
            return true;
        }
    }
}
