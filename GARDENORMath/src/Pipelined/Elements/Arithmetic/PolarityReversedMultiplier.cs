/*
 * Pipeline element mapping a polarity-reversed flag to a sign factor: true gives -1, false gives
 * 1.
 */
using System.Xml.Serialization;

namespace GARDENOR.Math.Pipelined.Elements.Arithmetic
{
    public sealed class PolarityReversedMultiplier : Element
    {
        internal double Operation(bool isPolarityReversed)
        {
            return isPolarityReversed ? -1.0 : 1.0;
        }
    }
}
