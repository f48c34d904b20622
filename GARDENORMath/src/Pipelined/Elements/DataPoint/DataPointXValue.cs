using System;
using System.Xml.Linq;
using GARDENOR.Math.DataTypes;

namespace GARDENOR.Math.Pipelined.Elements.DataPoint
{
    /// <summary>
    /// Pipeline element returning the abscissa of a point.
    /// </summary>
    public sealed class DataPointXValue : Element
    {
        /// <summary>
        /// Extract the x value of a data point.
        /// </summary>
        /// <param name="point">The input data point whose X value to extract.</param>
        /// <returns>The X (abscissa) value of the input data point.</returns>
        internal double Operation(DataTypes.DataPoint point)
        {
            return point.X;
        }

    }
}
