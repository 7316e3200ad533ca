using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace AlnoVex
{
    /// <summary>
    /// TCP link to a device. Every speed command is sent as the length of the ASCII password, the
    /// password bytes, then one speed byte.
    /// </summary>
    public class IPConnector : Connector
    {
        public int port;
        NetworkStream stream;
        public String password;
        public String ipOrDNSName;
        private byte[] passwordChars;

        public IPConnector(String name, String ipOrDNSName, int port, String password) : base(name)
        {
            this.password = password;
            this.ipOrDNSName = ipOrDNSName;
            this.port = port;
        }


        /// <summary>
        /// Expects the layout written by formatString(): name, host, port, password, separated by
        /// '~'.
        /// </summary>
        public IPConnector(String[] serialized) : base(serialized[0])
        {
            ipOrDNSName = serialized[1];
            port = Int32.Parse(serialized[2]);
            password = serialized[3];
            // Connects during construction, so loading saved devices opens their sockets straight
            // away.
            initSocket();
        }

        public override ConnectionType getConnType()
        {
            // A connector with no host is reported as a placeholder type instead of a real IP
            // link.
            if (ipOrDNSName == null)
            {
                return ConnectionType.TYPE_IP_DUMMY;
            }
            return ConnectionType.TYPE_IP;
        }

        public override bool connect()
        {
            try
            {
                initSocket();
                return stream != null;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public override bool valid()
        {
            return true;
        }

        /// <summary>
        /// No rate limiting or acknowledgement; one write of the password length, the password and
        /// the speed byte per call.
        /// </summary>
        public override bool setSpeed(int speed)
        {
            int previous = getSpeed();
            if (base.setSpeed(speed))
            {
                try
                {
                    stream.WriteByte((byte)passwordChars.Length);
                    stream.Write(passwordChars, 0, passwordChars.Length);
                    stream.WriteByte((byte)speed);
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
            return false;
        }

        public override void Close()
        {
            if (stream != null)
            {
                stream.Close();
            }
        }

        /// <summary>
        /// Ends the earlier connection first. Uses the first address DNS returns and IPv4 sockets
        /// only. A failed resolution or connect is logged and leaves stream null.
        /// </summary>
        private void initSocket()
        {
            Close();
            stream = null;
            passwordChars = Encoding.ASCII.GetBytes(password);
            Socket sender = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            try
            {
                IPEndPoint ipEndPoint = new IPEndPoint(Dns.GetHostAddresses(ipOrDNSName)[0], port);
                sender.Connect(ipEndPoint);
                stream = new NetworkStream(sender, System.IO.FileAccess.ReadWrite, true);
            }
            catch (Exception ex)
            {
                sender.Close();
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Serialised form is name~host~port~password. A '~' inside any field would break reading
        /// it back.
        /// </summary>
        internal string formatString()
        {
            return ToString() + "~" + ipOrDNSName + "~" + port + "~" + password;
        }
    }
}
