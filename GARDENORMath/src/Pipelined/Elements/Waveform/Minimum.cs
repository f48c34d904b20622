/*
 * Finds the sample with the smallest Y by a linear scan seeded with the first sample. Only a
 * strictly smaller Y replaces it, so ties keep the earliest sample, and an empty waveform returns
 * a parameterless DataPoint.
 */
namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using GARDENOR.Math.DataTypes;
    using System.Linq;

    public sealed class Minimum : Element
    {
        internal DataPoint Operation(DataTypes.Waveform input)
        {
            DataPoint min = new DataPoint();

            if (input.DataPoints.Count() > 0)
            {
                min = new DataPoint(
                    input.DataPoints.First().Item1,
                    input.DataPoints.First().Item2);

                foreach (var dataPoint in input.DataPoints)
                {
                    if (dataPoint.Item2 < min.Y)
                    {
                        min = new DataPoint(dataPoint.Item1, dataPoint.Item2);
                    }
                }
            }

            return min;
        }
    }
}
