using System;
using GARDENOR.Math.DataTypes;

namespace GARDENOR.Math.Pipelined.Elements.DataPoint
{
    /// <summary>
    /// Pipeline element returning the ordinate of a point.
    /// </summary>
    public sealed class DataPointYValue : Element
    {
        /// <summary>
        /// Extract the Y value of a data point.
        /// </summary>
        /// <param name="point">The input data point whose Y value to extract.</param>
        /// <returns>The Y (ordinate) value of the input data point.</returns>
        internal double Operation(DataTypes.DataPoint point)
        {
            return point.Y;
        }
    }
}
