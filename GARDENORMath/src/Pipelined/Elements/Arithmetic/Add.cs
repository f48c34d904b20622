/*
 * Pipeline element whose Operation returns the sum of its two inputs.
 */
using System.Xml.Serialization;

namespace GARDENOR.Math.Pipelined.Elements.Arithmetic
{
    public sealed class Add : Element
    {
        internal double Operation(double addend1, double addend2)
        {
            return (addend1 + addend2);
        }
    }
}
