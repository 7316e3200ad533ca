// Stand-in for the Windows streams, sockets and buffers that the Bluetooth connectors use
// (Windows.Storage.Streams, Windows.Networking, Windows.Security.Cryptography, AsBuffer). A
// StreamSocket is a TCP connection to the endpoint of the emulated device.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        byte[] Data { get; }
    }

    internal class Buffer : IBuffer
    {
        public byte[] Data { get; }

        public Buffer(byte[] data)
        {
            Data = data;
        }
    }

    public interface IInputStream { Stream Stream { get; } }
    public interface IOutputStream { Stream Stream { get; } }

    public enum InputStreamOptions { None, Partial }

    public class DataWriter : IDisposable
    {
        private readonly Stream stream;
        private readonly MemoryStream pending = new MemoryStream();

        public DataWriter(IOutputStream output)
        {
            stream = output.Stream;
        }

        public void WriteByte(byte value)
        {
            lock (pending) pending.WriteByte(value);
        }

        // Sends what was written so far.
        public Task<uint> StoreAsync()
        {
            lock (pending)
            {
                byte[] data = pending.ToArray();
                pending.SetLength(0);
                stream.Write(data, 0, data.Length);
                return Task.FromResult((uint)data.Length);
            }
        }

        /// <summary>
        /// This stub has an empty body. On Windows, disposing a DataWriter also closes the stream
        /// it was created on.
        /// </summary>
        public void Dispose() { }
    }

    public class DataReader : IDisposable
    {
        private readonly Stream stream;
        private readonly MemoryStream loaded = new MemoryStream();
        private AsyncOperation<uint> pending;
        /// <summary>
        /// This stub stores the option but never reads it: LoadAsync always completes after the
        /// first chunk read, as Partial does on Windows. None, which waits for the full count, is
        /// not imitated.
        /// </summary>
        public InputStreamOptions InputStreamOptions { get; set; }

        public DataReader(IInputStream input)
        {
            stream = input.Stream;
        }

        public uint UnconsumedBufferLength
        {
            get { lock (loaded) return (uint)loaded.Length; }
        }

        // Reads what arrives, up to count bytes, in the background (the connector asks for Partial).
        // One load at a time: another one while it is pending throws, as the Windows reader does.
        public AsyncOperation<uint> LoadAsync(uint count)
        {
            if (pending != null && pending.Status == AsyncStatus.Started)
            {
                throw new InvalidOperationException("A method was called at an unexpected time.");
            }
            pending = new AsyncOperation<uint>(Task.Run(() =>
            {
                byte[] buf = new byte[count];
                int n = stream.Read(buf, 0, (int)count);
                lock (loaded) loaded.Write(buf, 0, Math.Max(n, 0));
                return (uint)Math.Max(n, 0);
            }));
            return pending;
        }

        public string ReadString(uint length)
        {
            lock (loaded)
            {
                byte[] all = loaded.ToArray();
                loaded.SetLength(0);
                loaded.Write(all, (int)length, all.Length - (int)length);
                return Encoding.UTF8.GetString(all, 0, (int)length);
            }
        }

        public void Dispose() { }
    }
}

namespace Windows.Networking
{
    public class HostName
    {
        public string RawName { get; }

        public HostName(string name)
        {
            RawName = name;
        }
    }
}

namespace Windows.Networking.Sockets
{
    public class StreamSocket : IDisposable, IInputStream, IOutputStream
    {
        private TcpClient client;

        public Stream Stream { get { return client.GetStream(); } }
        public IInputStream InputStream { get { return this; } }
        public IOutputStream OutputStream { get { return this; } }

        public async Task ConnectAsync(HostName host, string serviceName)
        {
            client = new TcpClient();
            await client.ConnectAsync(host.RawName, int.Parse(serviceName));
        }

        public void Dispose()
        {
            client?.Close();
        }
    }
}

namespace Windows.Security.Cryptography
{
    public static class CryptographicBuffer
    {
        public static void CopyToByteArray(IBuffer buffer, out byte[] value)
        {
            value = (byte[])buffer.Data.Clone();
        }
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        public static IBuffer AsBuffer(this byte[] source)
        {
            return new global::Windows.Storage.Streams.Buffer(source);
        }
    }
}
