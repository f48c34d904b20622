using System;
using System.Linq;

namespace GARDENOR.Math.Pipelined.Elements.Curve
{
    /// <summary>
    /// Point count and order are kept; axis types are copied even though values change.
    /// </summary>
    public sealed class ScaleXY : Element
    {
        /// <summary>
        /// Scales an Curve by a given scaleFactor for both X and Y.
        /// </summary>
        /// <param name="input">The curve to be scaled.</param>
        /// <param name="scaleFactorX">The amount to scale X (abscissa).</param>
        /// <param name="scaleFactorY">The amount to scale Y (ordinate).</param>
        /// <returns>The scaled Curve.</returns>
        internal DataTypes.Curve Operation(
            DataTypes.Curve input,
            double scaleFactorX,
            double scaleFactorY)
        {
            var array = input.DataPoints.ToArray();
            var resultArray = new Tuple<double, double>[array.Length];

            for (int i = 0; i < array.Length; i++)
            {
                // A negative factor mirrors that axis, and zero collapses it.
                resultArray[i] = new Tuple<double, double>(array[i].Item1*scaleFactorX, array[i].Item2*scaleFactorY);
            }

            return new DataTypes.Curve(resultArray, input.Item1AxisType, input.Item2AxisType);
        }
    }
}
