/*
 * Shifts a waveform in time by adding offsetSeconds to every sample's time, keeping Y and the axis
 * type. Samples are copied to a new array and each tuple is replaced, so the input sequence is not
 * altered; an offset of −2 moves a sample at 5 to 3.
 */
using System;

namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using System.Linq;

    public sealed class OffsetHorizontally : Element
    {
        internal DataTypes.Waveform Operation(DataTypes.Waveform input, double offsetSeconds)
        {
            return OffsetHorizontallyStatic(input, offsetSeconds);
        }

        public static DataTypes.Waveform OffsetHorizontallyStatic(DataTypes.Waveform input, double offsetSeconds)
        {
            Tuple<double, double>[] CurrentDataPoints = input.DataPoints.ToArray();

            for (int iteratr = 0; iteratr < CurrentDataPoints.Length; iteratr++)
            {
                CurrentDataPoints[iteratr] = new Tuple<double, double>(CurrentDataPoints[iteratr].Item1 + offsetSeconds, CurrentDataPoints[iteratr].Item2);
            }

            return new DataTypes.Waveform(CurrentDataPoints, input.Item2AxisType);
        }
    }
}
