/*
 * Reports how many data points a waveform has, returned as a double.
 */
using GARDENOR.Math.DataTypes;
using System.Linq;

namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    public sealed class DataPointCount : Element
    {
        internal double Operation(DataTypes.Waveform input)
        {
            return input.DataPoints.Count();
        }
    }
}
