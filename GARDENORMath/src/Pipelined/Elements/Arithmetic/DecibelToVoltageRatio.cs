/*
 * Pipeline element turning decibels into a voltage ratio as 10 to the power dB/20, so 20 dB gives
 * 10.
 */
using System.Xml.Serialization;
using GARDENOR.Math.DataTypes;

namespace GARDENOR.Math.Pipelined.Elements.Arithmetic
{
    public sealed class DecibelToVoltageRatio : Element
    {
        internal double Operation(double decibels)
        {
            return Decibel.ConvertToVoltageRatio(new Decibel(decibels)).Value;
        }
    }
}
