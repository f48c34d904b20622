// Stand-in for the Infragistics.Controls.Charts chart controls (Infragistics WPF controls, not served here): XamDataChart,
// Legend, the numeric axes and the scatter line series, with only the members the project calls. It draws nothing: the
// controls hold what they are given, and the chart tells its plot area and raises GridAreaRectChanged when that changes.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Infragistics.Controls.Charts
{
    /// <summary>
    /// A chart holding axes and series. Its plot area (ViewportRect) is its whole own area; it never zooms.
    /// </summary>
    public class XamDataChart : Control
    {
        private Rect viewportRect = Rect.Empty;

        public XamDataChart()
        {
            SizeChanged += (sender, e) =>
            {
                Rect oldRect = viewportRect;
                viewportRect = ActualWidth > 0 && ActualHeight > 0 ? new Rect(0, 0, ActualWidth, ActualHeight) : Rect.Empty;
                GridAreaRectChanged?.Invoke(this, new RectChangedEventArgs(oldRect, viewportRect));
            };
        }

        public ObservableCollection<ScatterBase> Series { get; } = new ObservableCollection<ScatterBase>();

        public ObservableCollection<NumericAxisBase> Axes { get; } = new ObservableCollection<NumericAxisBase>();

        /// <summary>
        /// The plot area in pixels, relative to the chart; Rect.Empty while the chart has no size.
        /// </summary>
        public Rect ViewportRect => viewportRect;

        /// <summary>
        /// The shown part of the plot, normalised to 0..1; always the whole plot, as the stand-in does not zoom.
        /// </summary>
        public Rect WindowRect => new Rect(0, 0, 1, 1);

        /// <summary>
        /// Raised when the plot area gets a size and on every resize.
        /// </summary>
        public event EventHandler<RectChangedEventArgs> GridAreaRectChanged;

        /// <summary>
        /// Never raised: WindowRect does not change.
        /// </summary>
        public event EventHandler<RectChangedEventArgs> WindowRectChanged { add { } remove { } }
    }

    /// <summary>
    /// The legend of a chart.
    /// </summary>
    public class Legend : ContentControl
    {
    }

    public enum AxisLabelsLocation
    {
        OutsideTop,
        OutsideBottom,
        OutsideLeft,
        OutsideRight,
    }

    public enum NumericScaleMode
    {
        Normal,
        Logarithmic,
    }

    public enum MarkerType
    {
        None,
        Circle,
    }

    /// <summary>
    /// Where and how wide the labels of an axis are.
    /// </summary>
    public class AxisLabelSettings
    {
        public AxisLabelsLocation Location { get; set; }

        public double Extent { get; set; }
    }

    /// <summary>
    /// A numeric axis. An unset MinimumValue or MaximumValue is NaN; the stand-in computes no range of its own, so the
    /// actual values are the ones set.
    /// </summary>
    public abstract class NumericAxisBase : Control
    {
        public double MinimumValue { get; set; } = double.NaN;

        public double MaximumValue { get; set; } = double.NaN;

        public double ActualMinimumValue => MinimumValue;

        public double ActualMaximumValue => MaximumValue;

        /// <summary>
        /// The spacing of the ticks; 0 lets the chart choose.
        /// </summary>
        public double Interval { get; set; }

        public bool IsLogarithmic { get; set; }

        public NumericScaleMode ScaleMode { get; set; }

        /// <summary>
        /// The label format: a string or a DataTemplate.
        /// </summary>
        public object Label { get; set; }

        public AxisLabelSettings LabelSettings { get; set; }
    }

    public class NumericXAxis : NumericAxisBase
    {
    }

    public class NumericYAxis : NumericAxisBase
    {
    }

    /// <summary>
    /// A series of points read from the items of ItemsSource through the properties named by XMemberPath and YMemberPath,
    /// plotted against XAxis and YAxis.
    /// </summary>
    public abstract class ScatterBase : Control
    {
        public IEnumerable ItemsSource { get; set; }

        public string XMemberPath { get; set; }

        public string YMemberPath { get; set; }

        public NumericXAxis XAxis { get; set; }

        public NumericYAxis YAxis { get; set; }

        public object Title { get; set; }

        public Brush Brush { get; set; }

        public MarkerType MarkerType { get; set; }

        public Brush MarkerBrush { get; set; }

        public double Thickness { get; set; }
    }

    /// <summary>
    /// A scatter series whose points are joined by lines.
    /// </summary>
    public class ScatterLineSeries : ScatterBase
    {
    }
}
