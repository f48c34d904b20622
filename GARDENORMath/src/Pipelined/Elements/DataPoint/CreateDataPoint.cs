using System;
using System.Linq;
using System.Xml.Linq;
using GARDENOR.Math.DataTypes;

namespace GARDENOR.Math.Pipelined.Elements.DataPoint
{
    /// <summary>
    /// Thin wrapper so a point can be built as a pipeline element.
    /// </summary>
    public sealed class CreateDataPoint : Element
    {
        /// <summary>
        /// Create a data point from the X (abscissa) and Y (ordinate) values.
        /// </summary>
        /// <param name="abscissaValue">The data points X (abscissa) value.</param>
        /// <param name="ordinateValue">The data points Y (ordinate) value.</param>
        /// <returns>The new data point defined by (X, Y) = (abscissaValue, ordinateValue).</returns>
        internal DataTypes.DataPoint Operation(double abscissaValue, double ordinateValue)
        {
            // X is the abscissa and Y the ordinate, in that order.
            return new DataTypes.DataPoint(abscissaValue, ordinateValue);
        }
    }
}
