/*
 * Pipeline element mapping a positive-polarity flag to a sign factor: true gives 1, false gives
 * -1.
 */
using System.Xml.Serialization;

namespace GARDENOR.Math.Pipelined.Elements.Arithmetic
{
    public sealed class PolarityMultiplier : Element
    {
        internal double Operation(bool isPositivePolarity)
        {
            return isPositivePolarity ? 1.0 : -1.0;
        }
    }
}
