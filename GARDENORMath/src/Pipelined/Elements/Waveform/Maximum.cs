/*
 * Finds the sample with the largest Y by a linear scan seeded with the first sample. Only a
 * strictly greater Y replaces it, so ties keep the earliest sample, and an empty waveform returns
 * a parameterless DataPoint.
 */
namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using GARDENOR.Math.DataTypes;
    using System.Linq;

    public sealed class Maximum : Element
    {
        internal DataPoint Operation(DataTypes.Waveform input)
        {
            DataPoint max = new DataPoint();

            if (input.DataPoints.Count() > 0)
            {
                max = new DataPoint(
                    input.DataPoints.First().Item1,
                    input.DataPoints.First().Item2);

                foreach (var dataPoint in input.DataPoints)
                {
                    if (dataPoint.Item2 > max.Y)
                    {
                        max = new DataPoint(dataPoint.Item1, dataPoint.Item2);
                    }
                }
            }

            return max;
        }
    }
}
