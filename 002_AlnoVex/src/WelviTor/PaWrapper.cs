/*
 * Offers static Pa_ functions under PortAudio's names that forward to one PaWrapper_iface
 * instance, so callers do not depend on the platform binding. Device info and error text come back
 * from that interface as raw pointers and are turned into a PaDeviceInfo or an ANSI string here.
 * The structs use sequential layout so their fields line up with the native structs.
 */
using System;
using System.Runtime.InteropServices;

namespace WelviTor
{
    /// <summary>
    /// PortAudio types and functions as Sound uses them. The calls go to the platform functions of
    /// PaWrapper_iface; pointers that PortAudio returns are marshalled here.
    /// </summary>
    public class PaWrapper
    {
        /// <summary>
        /// Created in the static initializer and never replaced in this class, so every call goes
        /// to PaWrapper_linux.
        /// </summary>
        private static PaWrapper_iface native = new PaWrapper_linux();

        // PortAudio's error code for a stream that is not running.
        public const int paStreamIsStopped = -9983;

        /// <summary>
        /// The ulong base type fixes the width of the sampleFormat field inside PaStreamParameters,
        /// so it has to match the native field on the target platform.
        /// </summary>
        public enum PaSampleFormat : ulong
        {
            paInt16 = 0x08
        }

        public enum PaStreamFlags : ulong
        {
            paNoFlag = 0
        }

        public enum PaStreamCallbackFlags : ulong
        {
        }

        public enum PaStreamCallbackResult
        {
            paContinue = 0
        }

        /// <summary>
        /// Field order and types must stay as they are, because PtrToStructure reads the native
        /// memory in this order and reads name from a char pointer as an ANSI string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PaDeviceInfo
        {
            public int structVersion;
            [MarshalAs(UnmanagedType.LPStr)]
            public string name;
            public int hostApi;
            public int maxInputChannels;
            public int maxOutputChannels;
            public double defaultLowInputLatency;
            public double defaultLowOutputLatency;
            public double defaultHighInputLatency;
            public double defaultHighOutputLatency;
            public double defaultSampleRate;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PaStreamParameters
        {
            public int device;
            public int channelCount;
            public PaSampleFormat sampleFormat;
            public double suggestedLatency;
            public IntPtr hostApiSpecificStreamInfo;

            public override string ToString()
            {
                return "device " + device + ", channels " + channelCount + ", format " + sampleFormat + ", latency " + suggestedLatency;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PaStreamCallbackTimeInfo
        {
            public double inputBufferAdcTime;
            public double currentTime;
            public double outputBufferDacTime;
        }

        /// <summary>
        /// Cdecl matches how PortAudio calls the callback. The caller must keep the delegate
        /// referenced while the stream is open, or the garbage collector can collect it while
        /// native code still calls it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate PaStreamCallbackResult PaStreamCallbackDelegate(IntPtr input, IntPtr output, uint frameCount, ref PaStreamCallbackTimeInfo timeInfo, PaStreamCallbackFlags statusFlags, IntPtr userData);

        public static int Pa_Initialize()
        {
            return native.Initialize();
        }

        public static int Pa_Terminate()
        {
            return native.Terminate();
        }

        public static int Pa_GetDeviceCount()
        {
            return native.GetDeviceCount();
        }

        public static int Pa_GetDefaultInputDevice()
        {
            return native.GetDefaultInputDevice();
        }

        public static PaDeviceInfo Pa_GetDeviceInfo(int device)
        {
            // Copies the struct the returned pointer refers to into a managed value.
            return (PaDeviceInfo)Marshal.PtrToStructure(native.Typeless_GetDeviceInfo(device), typeof(PaDeviceInfo));
        }

        public static string Pa_GetErrorText(int errorCode)
        {
            // Reads a zero-terminated ANSI string from the returned pointer.
            return Marshal.PtrToStringAnsi(native.Typeless_GetErrorText(errorCode));
        }

        /// <summary>
        /// Takes the stream parameters as pointers, so the caller marshals PaStreamParameters
        /// itself and passes IntPtr.Zero for the direction it does not use.
        /// </summary>
        public static int Pa_OpenStream(out IntPtr stream, IntPtr inputParameters, IntPtr outputParameters, double sampleRate, uint framesPerBuffer, PaStreamFlags streamFlags, PaStreamCallbackDelegate streamCallback, IntPtr userData)
        {
            return native.OpenStream(out stream, inputParameters, outputParameters, sampleRate, framesPerBuffer, streamFlags, streamCallback, userData);
        }

        public static int Pa_StartStream(IntPtr stream)
        {
            return native.StartStream(stream);
        }

        public static int Pa_StopStream(IntPtr stream)
        {
            return native.StopStream(stream);
        }

        public static int Pa_CloseStream(IntPtr stream)
        {
            return native.CloseStream(stream);
        }
    }
}
