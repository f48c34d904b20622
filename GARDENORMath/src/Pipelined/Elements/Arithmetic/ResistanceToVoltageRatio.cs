/*
 * Pipeline element converting a resistance to a voltage ratio against the default 50 ohm
 * impedance, so 50 ohms gives 2.
 */
using System.Xml.Serialization;
using GARDENOR.Math.DataTypes;

namespace GARDENOR.Math.Pipelined.Elements.Arithmetic
{
    public sealed class ResistanceToVoltageRatio : Element
    {
        internal double Operation(double resistance)
        {
            return VoltageRatio.CalculateVoltageRatioFromResistance(resistance).Value;
        }
    }
}
