/*
 * Forwards each call of PaWrapper_iface unchanged to the function of the same name in
 * libportaudio.so.2 through P/Invoke. PortAudio's integer result codes and raw pointers pass back
 * untouched, so callers must check the codes and marshal the pointers themselves.
 */
using System;
using System.Runtime.InteropServices;

namespace WelviTor
{
    // The native PortAudio functions of libportaudio.so.2 (unsigned long is 64 bits wide there).
    internal class PaWrapper_linux : PaWrapper_iface
    {
        private const string LIB = "libportaudio.so.2";

        [DllImport(LIB)] private static extern int Pa_Initialize();
        [DllImport(LIB)] private static extern int Pa_Terminate();
        [DllImport(LIB)] private static extern int Pa_GetDeviceCount();
        [DllImport(LIB)] private static extern int Pa_GetDefaultInputDevice();
        [DllImport(LIB)] private static extern IntPtr Pa_GetDeviceInfo(int device);
        [DllImport(LIB)] private static extern IntPtr Pa_GetErrorText(int errorCode);
        /// <summary>
        /// The callback delegate is called from native code while the stream is open. The caller
        /// must keep a reference to it for that whole time, or the garbage collector may collect it
        /// under the running stream.
        /// </summary>
        [DllImport(LIB)] private static extern int Pa_OpenStream(out IntPtr stream, IntPtr inputParameters, IntPtr outputParameters, double sampleRate, ulong framesPerBuffer, PaWrapper.PaStreamFlags streamFlags, PaWrapper.PaStreamCallbackDelegate streamCallback, IntPtr userData);
        [DllImport(LIB)] private static extern int Pa_StartStream(IntPtr stream);
        [DllImport(LIB)] private static extern int Pa_StopStream(IntPtr stream);
        [DllImport(LIB)] private static extern int Pa_CloseStream(IntPtr stream);
        [DllImport(LIB)] private static extern int Pa_IsFormatSupported(IntPtr inputParameters, IntPtr outputParameters, double sampleRate);

        public int Initialize() { return Pa_Initialize(); }
        public int Terminate() { return Pa_Terminate(); }
        public int GetDeviceCount() { return Pa_GetDeviceCount(); }
        public int GetDefaultInputDevice() { return Pa_GetDefaultInputDevice(); }
        /// <summary>
        /// Hands back the native pointer untyped; the caller marshals it into a device info
        /// structure and must not free it.
        /// </summary>
        public IntPtr Typeless_GetDeviceInfo(int device) { return Pa_GetDeviceInfo(device); }
        /// <summary>
        /// The pointer leads to a native C string that the caller reads, for example with
        /// Marshal.PtrToStringAnsi.
        /// </summary>
        public IntPtr Typeless_GetErrorText(int errorCode) { return Pa_GetErrorText(errorCode); }
        public int OpenStream(out IntPtr stream, IntPtr inputParameters, IntPtr outputParameters, double sampleRate, uint framesPerBuffer, PaWrapper.PaStreamFlags streamFlags, PaWrapper.PaStreamCallbackDelegate streamCallback, IntPtr userData)
        {
            // The uint framesPerBuffer widens implicitly to the ulong of the import, so every
            // value up to uint.MaxValue reaches the library unchanged.
            return Pa_OpenStream(out stream, inputParameters, outputParameters, sampleRate, framesPerBuffer, streamFlags, streamCallback, userData);
        }
        public int StartStream(IntPtr stream) { return Pa_StartStream(stream); }
        public int StopStream(IntPtr stream) { return Pa_StopStream(stream); }
        public int CloseStream(IntPtr stream) { return Pa_CloseStream(stream); }
        public int IsFormatSupported(IntPtr inputParameters, IntPtr outputParameters, double sampleRate) { return Pa_IsFormatSupported(inputParameters, outputParameters, sampleRate); }
    }
}
