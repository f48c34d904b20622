/*
 * Keeps only the samples whose time lies in the closed interval between two boundaries, given in
 * either order. The kept samples are returned as a new waveform with the input's axis type, and
 * Operation forwards to the static method.
 */
namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using GARDENOR.Math.DataTypes;
    using System;
    using System.Collections.Generic;

    public sealed class Gates : Element
    {
        internal DataTypes.Waveform Operation(DataTypes.Waveform input, double boundary1, double boundary2)
        {
            return GatesStatic(input, boundary1, boundary2);
        }

        internal static DataTypes.Waveform GatesStatic(DataTypes.Waveform input, double boundary1, double boundary2)
        {
            // Example: boundary1 5 and boundary2 2 give [2, 5], and samples at exactly 2 or 5 are
            // kept; equal boundaries keep only samples at that one time.
            double leftBoundary = (boundary1 < boundary2 ? boundary1 : boundary2);
            double rightBoundary = (boundary1 >= boundary2 ? boundary1 : boundary2);

            List<Tuple<double, double>> dataPoints = new List<Tuple<double, double>>();
            foreach (Tuple<double, double> dataPoint in input.DataPoints)
            {
                if (dataPoint.Item1 >= leftBoundary && dataPoint.Item1 <= rightBoundary)
                {
                    dataPoints.Add(new Tuple<double, double>(dataPoint.Item1, dataPoint.Item2));
                }
            }

            return new Waveform (dataPoints, input.Item2AxisType);
        }
    }
}
