/*
 * Pipeline element dividing its inputs; a zero divisor gives infinity or NaN, not an exception.
 */
using System.Xml.Serialization;

namespace GARDENOR.Math.Pipelined.Elements.Arithmetic
{
    public sealed class Divide : Element
    {
        internal double Operation(double dividend, double divisor)
        {
            return (dividend / divisor);
        }
    }
}
