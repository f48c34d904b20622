/*
 * Pipeline element returning whether the first input is below the second; NaN gives false.
 */
using System.Xml.Serialization;

namespace GARDENOR.Math.Pipelined.Elements.Boolean
{
    public sealed class LessThan : Element
    {
        internal bool Operation(double value1, double value2)
        {
            return (value1 < value2);
        }
    }
}
