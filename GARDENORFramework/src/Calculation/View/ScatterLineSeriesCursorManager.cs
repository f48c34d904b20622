using GARDENOR.Framework.Units;
using GARDENOR.Math.DataTypes;
using Infragistics.Controls.Charts;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace GARDENOR.Framework.Calculation.View
{
    /// <summary>
    /// Hit-tests one series of a chart under the mouse: hovering near a point fills and opens the
    /// shared popup with the series title and the SI-formatted coordinates, and a click raises
    /// DataPointClicked with the raw point and the series. Several managers share one chart and
    /// one popup; each closes the popup only if it opened it. A manager whose series has left the
    /// chart detaches itself.
    /// </summary>
    public class ScatterLineSeriesCursorManager
    {
        /// <summary>
        /// How far from a plotted point, in pixels, the mouse may be and still hit it.
        /// </summary>
        private const double HitRadiusInPixels = 8;

        private XamDataChart chart;
        private ScatterBase series;
        private Func<DataPoint, double> getX;
        private Func<DataPoint, double> getY;
        private SIUnitType xUnit;
        private SIUnitType yUnit;
        private Popup popup;
        private TextBlock popupSeriesTitle;
        private TextBlock popupDataPointCoordinates;
        private DataPoint? shownDataPoint;

        public ScatterLineSeriesCursorManager(XamDataChart chart, ScatterBase series, Func<DataPoint, double> getX, Func<DataPoint, double> getY,
            SIUnitType xUnit, SIUnitType yUnit, Popup popup, TextBlock popupSeriesTitle, TextBlock popupDataPointCoordinates)
        {
            this.chart = chart;
            this.series = series;
            this.getX = getX;
            this.getY = getY;
            this.xUnit = xUnit;
            this.yUnit = yUnit;
            this.popup = popup;
            this.popupSeriesTitle = popupSeriesTitle;
            this.popupDataPointCoordinates = popupDataPointCoordinates;

            chart.MouseMove += Chart_MouseMove;
            chart.MouseLeave += Chart_MouseLeave;
            chart.MouseLeftButtonUp += Chart_MouseLeftButtonUp;
        }

        /// <summary>
        /// Raised with DataPointClickedEventArgs.
        /// </summary>
        public event EventHandler DataPointClicked;

        private void Chart_MouseMove(object sender, MouseEventArgs e)
        {
            DataPoint? dataPoint = FindDataPointNear(e.GetPosition(chart));

            if (dataPoint == null)
            {
                HidePopup();
            }
            else if (!dataPoint.Equals(shownDataPoint))
            {
                if (popupSeriesTitle != null)
                    popupSeriesTitle.Text = Convert.ToString(series.Title);
                if (popupDataPointCoordinates != null)
                    popupDataPointCoordinates.Text = SINumber.GenerateDisplayValue(getX(dataPoint.Value), siUnit: xUnit) + ", " + SINumber.GenerateDisplayValue(getY(dataPoint.Value), siUnit: yUnit);

                // Reopening places a mouse-placed popup at the new cursor position.
                popup.IsOpen = false;
                popup.IsOpen = true;
                shownDataPoint = dataPoint;
            }
        }

        private void Chart_MouseLeave(object sender, MouseEventArgs e)
        {
            HidePopup();
        }

        private void Chart_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DataPoint? dataPoint = FindDataPointNear(e.GetPosition(chart));

            var handler = DataPointClicked;
            if (dataPoint != null && handler != null)
            {
                handler(this, new DataPointClickedEventArgs(dataPoint.Value, series));
            }
        }

        private void HidePopup()
        {
            if (shownDataPoint != null)
            {
                popup.IsOpen = false;
                shownDataPoint = null;
            }
        }

        /// <summary>
        /// The nearest point of the series within the hit radius, as its raw signed coordinates;
        /// null if there is none or the axes have no range yet.
        /// </summary>
        private DataPoint? FindDataPointNear(Point mousePosition)
        {
            if (!chart.Series.Contains(series))
            {
                chart.MouseMove -= Chart_MouseMove;
                chart.MouseLeave -= Chart_MouseLeave;
                chart.MouseLeftButtonUp -= Chart_MouseLeftButtonUp;
                HidePopup();
                return null;
            }

            if (series.XAxis == null || series.YAxis == null || series.ItemsSource == null)
                return null;

            Rect viewport = chart.ViewportRect;
            Rect window = chart.WindowRect;
            DataPointWithAbsOption nearest = null;
            double nearestDistance = HitRadiusInPixels;

            foreach (var point in series.ItemsSource.OfType<DataPointWithAbsOption>().ToList())
            {
                double x = viewport.Left + (AxisFraction(point.DisplayX, series.XAxis) - window.Left) / window.Width * viewport.Width;
                double y = viewport.Top + (1 - AxisFraction(point.DisplayY, series.YAxis) - window.Top) / window.Height * viewport.Height;
                double distance = (new Point(x, y) - mousePosition).Length;

                if (distance <= nearestDistance)
                {
                    nearest = point;
                    nearestDistance = distance;
                }
            }

            return nearest == null ? (DataPoint?)null : new DataPoint(nearest.X, nearest.Y);
        }

        /// <summary>
        /// Where a value lies between the axis minimum (0) and maximum (1), on a log scale for a
        /// logarithmic axis. NaN when the axis has no range.
        /// </summary>
        private static double AxisFraction(double value, NumericAxisBase axis)
        {
            double min = axis.ActualMinimumValue;
            double max = axis.ActualMaximumValue;

            if (axis.IsLogarithmic)
            {
                value = System.Math.Log10(value);
                min = System.Math.Log10(min);
                max = System.Math.Log10(max);
            }

            return (value - min) / (max - min);
        }
    }
}
