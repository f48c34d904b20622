/*
 * Keeps the samples at or before boundary, inclusive, as a new waveform with the input's axis
 * type; a boundary before the first sample gives an empty waveform. HorizontalRisingEdgeOffset
 * uses it to cut the waveform at its half-maximum crossing before searching backwards.
 */
using System;
using System.Collections.Generic;

namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    public sealed class TrimEnd : Element
    {
        internal DataTypes.Waveform Operation(DataTypes.Waveform input, double boundary)
        {
            return TrimEndStatic(input, boundary);
        }

        internal static DataTypes.Waveform TrimEndStatic(DataTypes.Waveform input, double boundary)
        {

            List<Tuple<double, double>> dataPoints = new List<Tuple<double, double>>();
            foreach (Tuple<double, double> dataPoint in input.DataPoints)
            {
                if (dataPoint.Item1 <= boundary)
                {
                    dataPoints.Add(new Tuple<double, double>(dataPoint.Item1, dataPoint.Item2));
                }
            }

            return new DataTypes.Waveform(dataPoints, input.Item2AxisType);
        }
    }
}
