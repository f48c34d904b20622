/*
 * Pipeline element testing exact double inequality; a NaN input always gives true.
 */
using System.Xml.Serialization;

namespace GARDENOR.Math.Pipelined.Elements.Boolean
{
    public sealed class NotEqual : Element
    {
        internal bool Operation(double value1, double value2)
        {
            return (value1 != value2);
        }
    }
}
