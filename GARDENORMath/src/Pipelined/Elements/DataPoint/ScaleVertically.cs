using System.Xml.Linq;

namespace GARDENOR.Math.Pipelined.Elements.DataPoint
{
    /// <summary>
    /// Only Y changes; X is kept, and a zero factor flattens Y to zero.
    /// </summary>
    public sealed class ScaleVertically : Element
    {
        /// <summary>
        /// Scales an input data point vertically by a given scaleFactor.
        /// </summary>
        /// <param name="input">The input to be modified.</param>
        /// <param name="scaleFactor">The amount to scale.</param>
        /// <returns>The scaled input.</returns>
        internal DataTypes.DataPoint Operation(
            DataTypes.DataPoint input,
            double scaleFactor)
        {
            return new DataTypes.DataPoint(input.X, input.Y * scaleFactor);
        }
    }
}
