/*
 * Pipeline element returning the larger of its two inputs; a NaN input gives NaN.
 */
using System.Xml.Serialization;

namespace GARDENOR.Math.Pipelined.Elements.Arithmetic
{
    public sealed class Max : Element
    {
        internal double Operation(double value1, double value2)
        {
            return System.Math.Max(value1, value2);
        }
    }
}
