// Stand-in for the outside FFT code that Sound.ReadData calls (WindowsMedia.DSP.FFT).
// Only the two called members; the transform itself is handed on to MathNet.Numerics.
using System;
using System.Numerics;
using MathNet.Numerics.IntegralTransforms;

namespace WindowsMedia.DSP
{
    public static class FFT
    {
        /// <summary>
        /// Forward complex FFT of numSamples values, not scaled; imagIn may be null for a real
        /// input. Its only caller never asks for the inverse.
        /// </summary>
        public static void Compute(uint numSamples, double[] realIn, double[] imagIn, double[] realOut, double[] imagOut, bool inverse)
        {
            Complex[] data = new Complex[numSamples];
            for (int i = 0; i < numSamples; i++)
            {
                data[i] = new Complex(realIn[i], imagIn == null ? 0 : imagIn[i]);
            }
            Fourier.Forward(data, FourierOptions.Matlab);
            for (int i = 0; i < numSamples; i++)
            {
                realOut[i] = data[i].Real;
                imagOut[i] = data[i].Imaginary;
            }
        }

        /// <summary>
        /// Squared magnitude of the first numSamples bins.
        /// </summary>
        public static void Norm(uint numSamples, double[] realIn, double[] imagIn, double[] amplOut)
        {
            for (int i = 0; i < numSamples; i++)
            {
                amplOut[i] = realIn[i] * realIn[i] + imagIn[i] * imagIn[i];
            }
        }
    }
}
