using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace GARDENOR.Framework.Calculation.View
{
    /// <summary>
    /// Picks the brushes of chart series: by the output's place among the outputs of its axis
    /// rank, or by the order of an event in a history.
    /// </summary>
    public static class OutputDisplayExtensions
    {
        /// <summary>
        /// Distinct colours handed out in turn; each further axis rank starts further along.
        /// </summary>
        private static readonly Color[] SeriesColors =
        {
            Colors.RoyalBlue, Colors.Firebrick, Colors.ForestGreen, Colors.DarkOrange,
            Colors.DarkViolet, Colors.Teal, Colors.SaddleBrown, Colors.DeepPink
        };

        private const int ColorOffsetPerAxisRank = 3;

        /// <summary>
        /// Outputs on the same Y axis rank get the colours in their list order, so the first output
        /// of the primary axis is always blue.
        /// </summary>
        public static Brush RetrieveSeriesBrushBasedOnOrderAndRank(this OutputParameters output, IEnumerable<OutputParameters> allOutputs)
        {
            int order = allOutputs.Where(o => o.YAxisRank == output.YAxisRank).ToList().IndexOf(output);
            int rankOffset = output.YAxisRank == AxisRank.Secondary ? ColorOffsetPerAxisRank
                : output.YAxisRank == AxisRank.Tertiary ? 2 * ColorOffsetPerAxisRank
                : 0;

            return CreateFrozenBrush(SeriesColors[(System.Math.Max(0, order) + rankOffset) % SeriesColors.Length]);
        }

        /// <summary>
        /// Shades from blue for the first (orderNumber 1) to red for the last (orderNumber count) of
        /// a history, so the newest events stand out.
        /// </summary>
        public static Brush RetrieveSeriesBrushBasedOnOrder(int orderNumber, int count)
        {
            double fraction = count > 1 ? (double)(orderNumber - 1) / (count - 1) : 1.0;
            fraction = System.Math.Max(0.0, System.Math.Min(1.0, fraction));

            return CreateFrozenBrush(Color.FromRgb((byte)(255 * fraction), 0, (byte)(255 * (1 - fraction))));
        }

        private static Brush CreateFrozenBrush(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }
    }
}
