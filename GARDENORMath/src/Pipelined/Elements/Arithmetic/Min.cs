/*
 * Pipeline element returning the smaller of its two inputs; a NaN input gives NaN.
 */
using System.Xml.Serialization;

namespace GARDENOR.Math.Pipelined.Elements.Arithmetic
{
    public sealed class Min : Element
    {
        internal double Operation(double value1, double value2)
        {
            return System.Math.Min(value1, value2);
        }
    }
}
