/*
 * Declares the native PortAudio entry points that a platform-specific wrapper supplies; the
 * Typeless_ members return raw pointers rather than typed device-info structures or strings.
 */
using System;

namespace WelviTor
{
    // Interface of the platform-specific native PortAudio functions.
    internal interface PaWrapper_iface
    {
        int CloseStream(IntPtr stream);
        int GetDefaultInputDevice();
        int GetDeviceCount();
        IntPtr Typeless_GetDeviceInfo(int device);
        IntPtr Typeless_GetErrorText(int errorCode);
        int Initialize();
        /// <summary>
        /// A zero outputParameters pointer opens an input-only stream, and the callback delegate is
        /// then called by native code for each buffer.
        /// </summary>
        int OpenStream(out IntPtr stream, IntPtr inputParameters, IntPtr outputParameters, double sampleRate, uint framesPerBuffer, PaWrapper.PaStreamFlags streamFlags, PaWrapper.PaStreamCallbackDelegate streamCallback, IntPtr userData);
        int StartStream(IntPtr stream);
        int StopStream(IntPtr stream);
        int Terminate();
        int IsFormatSupported(IntPtr inputParameters, IntPtr outputParameters, double sampleRate);
    }
}
