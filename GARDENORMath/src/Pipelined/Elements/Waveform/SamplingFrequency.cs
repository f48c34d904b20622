/*
 * Estimates the sampling rate from the first two samples only, as 1 over their time step rounded
 * to a whole number. Fewer than two samples or a non-positive step give 0, and a step of 3 gives
 * 1/3, which rounds to 0.
 */
using System;
using System.Linq;
namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    public sealed class SamplingFrequency : Element
    {
        internal double Operation(DataTypes.Waveform input)
        {
            return SamplingFrequencyStatic(input);
        }

        public static double SamplingFrequencyStatic(DataTypes.Waveform input)
        {
            if (input.DataPoints.Count() >= 2)
            {
                double samplingPeriod = input.DataPoints.ElementAt(1).Item1 - input.DataPoints.ElementAt(0).Item1;
                if (samplingPeriod > 0)
                {
                    return System.Math.Round(1 / samplingPeriod);
                }
            }

            return 0;
        }
    }
}
