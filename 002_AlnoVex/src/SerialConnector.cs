/*
 * Drives a device on a serial port at 9600 baud, 8N1. The constructor opens the port and runs
 * identification, and any failure there marks the connector disabled for good. Commands are single
 * bytes or characters written with pauses, and Read sends a one-byte request and collects whatever
 * answer arrives. Most operations reopen a closed port first, and Close sends a stop speed before
 * closing the port.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace AlnoVex
{
    public class SerialConnector:Connector
    {
        private SerialPort sPort;
        private bool disabled;
        private Boolean detected;
        public SerialConnector()
        {
        }

        public SerialConnector(string name):base(name)
        {
            try
            {
                // Any exception from here through ident, such as a missing or busy port, disables
                // the connector; valid and IsDetected then return false.
                sPort = new SerialPort(name, 9600, Parity.None, 8, StopBits.One);
                sPort.ReadTimeout = 250;
                sPort.WriteTimeout = 250;
                sPort.ReadBufferSize = 10;
                sPort.WriteBufferSize = 10;
                sPort.Open();
                // A half-second wait after opening; the same wait is used whenever a closed port
                // is reopened.
                Thread.Sleep(500);
                ident();
            }
            catch (Exception)
            {
                disabled = true;
                Close();
            }
        }

        /// <summary>
        /// Closing from the finalizer also sends speed 0, so a connector dropped without Close
        /// still stops the device when it is collected.
        /// </summary>
        ~SerialConnector()
        {
            Close();
        }

        public override bool valid()
        {
            return !disabled;
        }

        /// <summary>
        /// Returns true whenever no exception occurs, even if the port is still not open after
        /// Open; it returns false only after an exception.
        /// </summary>
        public override bool writeFlash(byte value)
        {
            try
            {
                if (!sPort.IsOpen)
                {
                    sPort.Open();
                    Thread.Sleep(500);
                }
                if (sPort.IsOpen)
                {
                    Console.WriteLine("writing flash: " + value.ToString());
                    sPort.Write(new byte[] { value }, 0, 1);
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error writing flash: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sends each character on its own with 50 ms between them and ends with a newline, so "ab"
        /// takes about 100 ms plus the newline.
        /// </summary>
        public override void Write(String value)
        {
            char[] values = value.ToCharArray();
            for (int i = 0; i < values.Length; i++)
            {
                sPort.Write(values, i, 1);
                Thread.Sleep(50);
            }
            sPort.Write("\n");
        }

        /// <summary>
        /// After sending the request byte it waits 250 ms, then reads one byte at a time with 125
        /// ms gaps for as long as bytes are waiting, so a reply that trickles in is still
        /// collected. Returns an empty string when the port is closed or nothing arrives.
        /// </summary>
        public override string Read(char key)
        {
            string result = "";
            if (sPort.IsOpen)
            {
                Thread.Sleep(60);
                sPort.Write(new byte[] { (byte)key }, 0, 1);
                Thread.Sleep(250);
                byte[] buf = new byte[1];
                while (sPort.BytesToRead > 0)
                {
                    try
                    {
                        sPort.Read(buf, 0, 1);
                        result = result + (char)buf[0];
                    }
                    catch (TimeoutException)
                    {
                    }
                    Thread.Sleep(125);
                }
                Thread.Sleep(60);
            }
            return result;
        }

        /// <summary>
        /// Detection is cached. Once "DalbeTor" has been seen, later calls return true without talking
        /// to the device again.
        /// </summary>
        public override bool ident()
        {
            if (disabled)
            {
                return false;
            }
            if (detected)
            {
                return true;
            }
            try
            {
                if (!sPort.IsOpen)
                {
                    sPort.Open();
                    Thread.Sleep(500);
                }
                // The answer to 'A' must equal "DalbeTor" exactly, with the same case and no
                // trailing characters.
                if (sPort.IsOpen && Read('A').Equals("DalbeTor"))
                {
                    detected = true;
                }
                return detected;
            }
            catch (Exception ex)
            {
                Close();
                Console.WriteLine("Could not get ident " + ex.Message);
                return false;
            }
        }

        public override bool IsDetected()
        {
            return !disabled && detected;
        }

        /// <summary>
        /// The device is written only when base.setSpeed accepts the value and the connector is not
        /// disabled.
        /// </summary>
        public override bool setSpeed(int speed)
        {
            int previous = getSpeed();
            if (base.setSpeed(speed))
            {
                if (disabled)
                {
                    return false;
                }
                try
                {
                    if (!sPort.IsOpen)
                    {
                        sPort.Open();
                    }
                    if (sPort.IsOpen)
                    {
                        // A speed is sent as speed + 96, so 5 becomes 101; speed 0 is sent as 112
                        // instead.
                        byte b = (byte)(speed + 96);
                        if (speed == 0)
                        {
                            b = 112;
                        }
                        byte[] bytes = { b };
                        sPort.Write(bytes, 0, 1);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Could not set speed " + speed + " : " + ex.Message);
                    // Not sent: the same speed may be tried again.
                    base.setSpeed(previous);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Exceptions while stopping or closing are discarded, so Close can run from the
        /// constructor's catch and from the finalizer.
        /// </summary>
        public override void Close()
        {
            if (sPort != null && sPort.IsOpen)
            {
                try
                {
                    setSpeed(0);
                    sPort.Close();
                }
                catch
                {
                }
            }
        }

        public override ConnectionType getConnType()
        {
            return ConnectionType.TYPE_SERIAL;
        }

        public override bool supportsFlashing()
        {
            return true;
        }
    }
}
