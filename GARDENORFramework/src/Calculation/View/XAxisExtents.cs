using Infragistics.Controls.Charts;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace GARDENOR.Framework.Calculation.View
{
    /// <summary>
    /// Extents of one X axis rank, taken from the raw X values of its series. XAxis stays null
    /// while the bucket hides this axis.
    /// </summary>
    public class XAxisExtents : AxisExtents
    {
        /// <summary>
        /// Pixels wanted between two ticks of a horizontal axis.
        /// </summary>
        private const double PixelsPerTick = 100;

        public XAxisExtents(AxisRank rank)
            : base(rank)
        {
        }

        public NumericXAxis XAxis { get; set; }

        public override void AddSeriesToExtentCalculations(IEnumerable<DataPointWithAbsOption> dataPoints, string seriesName)
        {
            AddSeriesValuesToExtentCalculations(dataPoints.Select(dp => dp.X), seriesName);
        }

        protected override int DetermineTickCount(Rect uiViewportRectInPixels)
        {
            return System.Math.Max(2, (int)(uiViewportRectInPixels.Width / PixelsPerTick));
        }

        /// <summary>
        /// The zoom factor: 1 for the whole plot, 2 when half of it is shown.
        /// </summary>
        protected override double ZoomPercent(Rect zoomRect)
        {
            return 1.0 / zoomRect.Width;
        }
    }
}
