/*
 * Averages the Item2 values of a waveform's data points, returning 0 when it has none.
 */
using GARDENOR.Math.DataTypes;
using System;
using System.Linq;

namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    public sealed class Average : Element
    {
        internal double Operation(DataTypes.Waveform input)
        {
            return input.DataPoints.Count() > 0 ? input.DataPoints.Select(dp => dp.Item2).Average() : 0;
        }
    }
}
