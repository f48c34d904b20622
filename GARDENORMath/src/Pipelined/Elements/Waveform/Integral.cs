/*
 * Sums all Y values and divides by the rate from SamplingFrequency, a rectangle-rule area; a rate
 * of 0 returns 0.
 */
namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using GARDENOR.Math.DataTypes;
    using System.Linq;

    public sealed class Integral : Element
    {
        internal double Operation(DataTypes.Waveform input)
        {
            double samplingFrequency = SamplingFrequency.SamplingFrequencyStatic(input);

            if (samplingFrequency != 0)
            {
                double integral = input.DataPoints.Sum(dp => dp.Item2);
                // Example: Y values 1, 2, 3 at rate 1000 give 6 / 1000 = 0.006.
                return integral / samplingFrequency;
            }

            return 0;
        }
    }
}
