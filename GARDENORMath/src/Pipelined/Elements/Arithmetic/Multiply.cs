/*
 * Pipeline element returning the product of its two inputs, so 2.5 and -4 give -10.
 */
using System.Xml.Serialization;

namespace GARDENOR.Math.Pipelined.Elements.Arithmetic
{
    public sealed class Multiply : Element
    {
        internal double Operation(double multiplicand1, double multiplicand2)
        {
            return (multiplicand1 * multiplicand2);
        }
    }
}
