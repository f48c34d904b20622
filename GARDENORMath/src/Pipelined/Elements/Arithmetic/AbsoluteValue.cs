/*
 * Pipeline element whose Operation returns the magnitude of its input, dropping the sign.
 */
using System.Xml.Serialization;

namespace GARDENOR.Math.Pipelined.Elements.Arithmetic
{
    public sealed class AbsoluteValue : Element
    {
        internal double Operation(double value)
        {
            return System.Math.Abs(value);
        }
    }
}
