using System;
using GARDENOR.Math.DataTypes;
using System.Linq;

namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    public sealed class FallTime : Element
    {
        internal double Operation(DataTypes.Waveform input, double startPercentage, double endPercentage)
        {
            // The minimum starts at 0, so a waveform that is never negative gives minIndex 0 and a
            // fall time of 0.
            double minAmpl = 0;
            double startValue = 0;
            double endValue = 0;
            double startTime = 0;
            double endTime = 0;
            double fallTime = 0;
            int minIndex = 0;
            Tuple<double, double>[] input_points = input.DataPoints.ToArray();
            for (int i = 0; i < input_points.Length; i++)
            {
                if (input_points[i].Item2 < minAmpl)
                {
                    minAmpl = input_points[i].Item2;
                    minIndex = i;
                }
            }

            // The thresholds are percentages of the negative peak; for example, 10 with a peak of
            // -2 gives -0.2.
            startValue = startPercentage * 0.01 * minAmpl;

            endValue = endPercentage * 0.01 * minAmpl;

            for (int i = 0; i < input_points.Length; i++)
            {
                // Only samples before the peak count; the times are the last crossing points (the
                // end time is the sample just after the last one above the end value), and either
                // one stays 0 if it is never reached.
                if (i < minIndex)
                {
                    if (input_points[i].Item2 > startValue)
                    {
                        startTime = input_points[i].Item1;
                    }
                    if (input_points[i].Item2 > endValue)
                    {
                        endTime = input_points[i + 1].Item1;
                    }
                }
            }

            fallTime = endTime - startTime;

            return fallTime;
        }
        public override bool VisibleOnDesigner
        {
            get
            {
                return false;
            }
        }
    }
}
