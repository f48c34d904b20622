/*
 * Pipeline element testing exact double equality; NaN never equals anything, itself included.
 */
using System.Xml.Serialization;

namespace GARDENOR.Math.Pipelined.Elements.Boolean
{
    public sealed class Equal : Element
    {
        internal bool Operation(double value1, double value2)
        {
            return (value1 == value2);
        }
    }
}
