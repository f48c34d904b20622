using System;
using System.Linq;

namespace GARDENOR.Math.Pipelined.Elements.DataPoint
{
    /// <summary>
    /// Point order is passed through, so dataPoint1 is the segment's first end.
    /// </summary>
    public sealed class CreateLineSegment : Element
    {
        /// <summary>
        /// Create a line segment from two input data points.
        /// </summary>
        /// <param name="dataPoint1">First DataPoint to use in defining a line segment.</param>
        /// <param name="dataPoint2">Second DataPoint to use in defining a line segment.</param>
        /// <returns>A LineSegment defined by the two input DataPoints.</returns>
        internal DataTypes.LineSegment Operation(DataTypes.DataPoint dataPoint1, DataTypes.DataPoint dataPoint2)
        {
            return new DataTypes.LineSegment(dataPoint1, dataPoint2);           
        }
    }
}
