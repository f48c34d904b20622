/*
 * Pipeline element returning the minuend minus the subtrahend, so 5 and 3 give 2.
 */
using System.Xml.Serialization;

namespace GARDENOR.Math.Pipelined.Elements.Arithmetic
{
    public sealed class Subtract : Element
    {
        internal double Operation(double minuend, double subtrahend)
        {
            return (minuend - subtrahend);
        }
    }
}
