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
        /// Complex FFT of numSamples values; imagIn may be null for a real input. The forward
        /// transform is not scaled, the inverse one divides by numSamples.
        /// </summary>
        public static void Compute(uint numSamples, double[] realIn, double[] imagIn, double[] realOut, double[] imagOut, bool inverse)
        {
            Complex[] data = new Complex[numSamples];
            for (int i = 0; i < numSamples; i++)
            {
                data[i] = new Complex(realIn[i], imagIn == null ? 0 : imagIn[i]);
            }
            if (inverse)
            {
                Fourier.Inverse(data, FourierOptions.Matlab);
            }
            else
            {
                Fourier.Forward(data, FourierOptions.Matlab);
            }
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
