using Infragistics.Controls.Charts;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace GARDENOR.Framework.Calculation.View
{
    /// <summary>
    /// Extents of one Y axis rank, taken from the raw Y values of its series. YAxis stays null
    /// while the bucket hides this axis.
    /// </summary>
    public class YAxisExtents : AxisExtents
    {
        /// <summary>
        /// Pixels wanted between two ticks of a vertical axis.
        /// </summary>
        private const double PixelsPerTick = 50;

        public YAxisExtents(AxisRank rank)
            : base(rank)
        {
        }

        public NumericYAxis YAxis { get; set; }

        public override void AddSeriesToExtentCalculations(IEnumerable<DataPointWithAbsOption> dataPoints, string seriesName)
        {
            AddSeriesValuesToExtentCalculations(dataPoints.Select(dp => dp.Y), seriesName);
        }

        protected override int DetermineTickCount(Rect uiViewportRectInPixels)
        {
            return System.Math.Max(2, (int)(uiViewportRectInPixels.Height / PixelsPerTick));
        }

        /// <summary>
        /// The zoom factor: 1 for the whole plot, 2 when half of it is shown.
        /// </summary>
        protected override double ZoomPercent(Rect zoomRect)
        {
            return 1.0 / zoomRect.Height;
        }
    }
}
