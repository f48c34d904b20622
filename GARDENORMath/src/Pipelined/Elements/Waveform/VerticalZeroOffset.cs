/*
 * Returns minus the mean Y of the leading samples whose time is below cutoff;
 * MoveVerticalOffsetToZero adds this value to remove a baseline. The scan stops at the first
 * sample at or after cutoff, and if there are no leading samples the result is 0.
 */
using System;

namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using System.Linq;

    public sealed class VerticalZeroOffset : Element
    {
        internal double Operation(DataTypes.Waveform input, double cutoff)
        {
            return VerticalZeroOffsetStatic(input, cutoff);
        }

        public static double VerticalZeroOffsetStatic(DataTypes.Waveform input, double cutoff)
        {
            Tuple<double, double>[] CurrentDataPoints = input.DataPoints.ToArray();
            double result = 0;
            int iteratr = 0;
            double total = 0;

            while(iteratr < CurrentDataPoints.Length && CurrentDataPoints[iteratr].Item1 < cutoff)
            {
                total += CurrentDataPoints[iteratr].Item2;
                iteratr++;
            }

            if (iteratr > 0)
            {
                // Example: leading Y values 0.1 and 0.3 give −0.2.
                result = ((total / iteratr) * -1);
            }

            return result;
        }
    }
}
