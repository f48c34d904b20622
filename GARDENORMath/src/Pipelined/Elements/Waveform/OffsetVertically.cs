/*
 * Adds offset to every Y in a new list, keeping times and the input's axis type; Operation
 * forwards to the static method. MoveVerticalOffsetToZero feeds it the negated baseline, so an
 * offset of −0.2 turns a sample of 1.2 into 1.0.
 */
namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using GARDENOR.Math.DataTypes;
    using System;
    using System.Collections.Generic;

    public sealed class OffsetVertically : Element
    {
        internal DataTypes.Waveform Operation(DataTypes.Waveform input, double offset)
        {
            return OffsetVerticallyStatic(input, offset);
        }

        public static DataTypes.Waveform OffsetVerticallyStatic(DataTypes.Waveform input, double offset)
        {
            List<Tuple<double, double>> dataPoints = new List<Tuple<double, double>>();

            foreach (Tuple<double,double> dataPoint in input.DataPoints)
            {
                dataPoints.Add(new Tuple<double, double>(dataPoint.Item1, dataPoint.Item2 + offset));
            }

            return new Waveform(dataPoints, input.Item2AxisType);
        }
    }
}
