/*
 * Abstract base for chart buckets that host an Infragistics XamDataChart. It takes the chart,
 * dock, popup, canvases and text blocks from the control template, and keeps a bucket's legend,
 * watermark and per-axis scaling flags as dependency properties copied from the view model's
 * BucketParameters. The AxisExtentsManager and AnnotationManager need both the chart and a data
 * context, so whichever of HandleDataContextChanged or OnApplyTemplate runs second builds them,
 * and the two can arrive in either order. Chart window changes, grid-area changes and
 * logarithmic-flag changes all lead to RedefineAxisExtents, which recomputes axis extents and then
 * redraws annotations. Subclasses supply data through HandleNewDataAvailable, which HandleLoaded
 * calls, and react to scale changes through the two abstract handlers.
 */
using GARDENOR.Framework.Extensions;
using GARDENOR.Framework.Units;
using GARDENOR.Math;
using GARDENOR.Math.DataTypes;
using Infragistics;
using Infragistics.Controls;
using Infragistics.Controls.Charts;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GARDENOR.Framework.Calculation.View
{
    public abstract class ChartBucketBase : BucketBase
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Fields
        /// <summary>
        /// Stays null until both the chart and a data context exist; the logarithmic-flag callbacks
        /// test for null before using it, while RedefineAxisExtents only tests dataContext and
        /// chart.
        /// </summary>
        protected AxisExtentsManager axisExtentsManager;
        /// <summary>
        /// Built at the same points as axisExtentsManager and draws onto annotationsCanvas;
        /// RedefineAxisExtents always updates extents before it asks this manager to redraw.
        /// </summary>
        protected AnnotationManager annotationManager;
        /// <summary>
        /// Filled from the PART_Chart template part in OnApplyTemplate, which throws if it is
        /// absent; before that it is null, and the data-context and load handlers check for that.
        /// </summary>
        protected XamDataChart chart;
        protected XamDock dock;
        /// <summary>
        /// Template part PART_Popup; subclasses pass it, with the two text blocks below, to their
        /// cursor managers to show a series title and point coordinates.
        /// </summary>
        protected Popup popup;
        protected TextBlock popupSeriesTitle;
        protected TextBlock popupDataPointCoordinates;
        private System.Windows.Controls.Canvas watermarkCanvas;
        /// <summary>
        /// Looked up in the same OnApplyTemplate call that sets chart, so it has been looked up by
        /// the time HandleDataContextChanged, which requires chart, gives it to a new
        /// AnnotationManager.
        /// </summary>
        private System.Windows.Controls.Canvas annotationsCanvas;
        protected Infragistics.Controls.Charts.Legend legend;
        #endregion

        #region Dependency Properties

        #region Help properties that determine if choice to scale an axis is given
        // False by default meaning that the user will
        // only be able to select the AxisScalingType, but
        // will not be able to select a choice that is not the default.
        public bool AllowPrimaryXAxisScalingChoice
        {
            get { return (bool)GetValue(AllowPrimaryXAxisScalingChoiceProperty); }
            set { SetValue(AllowPrimaryXAxisScalingChoiceProperty, value); }
        }
        /// <summary>
        /// Has no change callback: HandleDataContextChanged copies the value from BucketParameters
        /// and nothing in this class reacts when it changes.
        /// </summary>
        public static readonly DependencyProperty AllowPrimaryXAxisScalingChoiceProperty = DependencyProperty.Register(
          "AllowPrimaryXAxisScalingChoice", typeof(bool), typeof(ChartBucketBase), new PropertyMetadata(DEFAULT_AllowPrimaryXAxisScalingChoice));
        private const bool DEFAULT_AllowPrimaryXAxisScalingChoice = false;

        /// False by default meaning that the user will
        /// only be able to select the AxisScalingType, but
        /// will not be able to select a choice that is not the default.
        public bool AllowSecondaryXAxisScalingChoice
        {
            get { return (bool)GetValue(AllowSecondaryXAxisScalingChoiceProperty); }
            set { SetValue(AllowSecondaryXAxisScalingChoiceProperty, value); }
        }
        public static readonly DependencyProperty AllowSecondaryXAxisScalingChoiceProperty = DependencyProperty.Register(
          "AllowSecondaryXAxisScalingChoice", typeof(bool), typeof(ChartBucketBase), new PropertyMetadata(DEFAULT_AllowSecondaryXAxisScalingChoice));
        private const bool DEFAULT_AllowSecondaryXAxisScalingChoice = false;

        /// False by default meaning that the user will
        /// only be able to select the AxisScalingType, but
        /// will not be able to select a choice that is not the default.
        public bool AllowTertiaryXAxisScalingChoice
        {
            get { return (bool)GetValue(AllowTertiaryXAxisScalingChoiceProperty); }
            set { SetValue(AllowTertiaryXAxisScalingChoiceProperty, value); }
        }
        public static readonly DependencyProperty AllowTertiaryXAxisScalingChoiceProperty = DependencyProperty.Register(
          "AllowTertiaryXAxisScalingChoice", typeof(bool), typeof(ChartBucketBase), new PropertyMetadata(DEFAULT_AllowTertiaryXAxisScalingChoice));
        private const bool DEFAULT_AllowTertiaryXAxisScalingChoice = false;

        /// <summary>
        /// Y-axis counterparts of the X flags above, with the same false default and no change
        /// callback.
        /// </summary>
        public bool AllowPrimaryYAxisScalingChoice
        {
            get { return (bool)GetValue(AllowPrimaryYAxisScalingChoiceProperty); }
            set { SetValue(AllowPrimaryYAxisScalingChoiceProperty, value); }
        }
        public static readonly DependencyProperty AllowPrimaryYAxisScalingChoiceProperty = DependencyProperty.Register(
          "AllowPrimaryYAxisScalingChoice", typeof(bool), typeof(ChartBucketBase), new PropertyMetadata(DEFAULT_AllowPrimaryYAxisScalingChoice));
        private const bool DEFAULT_AllowPrimaryYAxisScalingChoice = false;

        public bool AllowSecondaryYAxisScalingChoice
        {
            get { return (bool)GetValue(AllowSecondaryYAxisScalingChoiceProperty); }
            set { SetValue(AllowSecondaryYAxisScalingChoiceProperty, value); }
        }
        public static readonly DependencyProperty AllowSecondaryYAxisScalingChoiceProperty = DependencyProperty.Register(
          "AllowSecondaryYAxisScalingChoice", typeof(bool), typeof(ChartBucketBase), new PropertyMetadata(DEFAULT_AllowSecondaryYAxisScalingChoice));
        private const bool DEFAULT_AllowSecondaryYAxisScalingChoice = false;

        public bool AllowTertiaryYAxisScalingChoice
        {
            get { return (bool)GetValue(AllowTertiaryYAxisScalingChoiceProperty); }
            set { SetValue(AllowTertiaryYAxisScalingChoiceProperty, value); }
        }
        public static readonly DependencyProperty AllowTertiaryYAxisScalingChoiceProperty = DependencyProperty.Register(
          "AllowTertiaryYAxisScalingChoice", typeof(bool), typeof(ChartBucketBase), new PropertyMetadata(DEFAULT_AllowTertiaryYAxisScalingChoice));
        private const bool DEFAULT_AllowTertiaryYAxisScalingChoice = false;
        #endregion

        #region Help properties that reflect determined value for scaling from BucketParameters
        // True by default meaning that the axis will automatically plot a logarithmic scale if
        // the range of values is very large (> 10 times larger than LogarithmicTransitionPlottingThreshold).
        // False means that the axis will plot a linear scale if the range of values is very large.
        // This value is overridable for exponential plots data series measurements.
        public bool PlotPrimaryXAxisLogarithmically
        {
            get { return (bool)GetValue(PlotPrimaryXAxisLogarithmicallyProperty); }
            set { SetValue(PlotPrimaryXAxisLogarithmicallyProperty, value); }
        }
        /// <summary>
        /// Unlike the Allow flags, each Plot flag has a change callback that writes the new value
        /// back into BucketParameters and recomputes the axes.
        /// </summary>
        public static readonly DependencyProperty PlotPrimaryXAxisLogarithmicallyProperty = DependencyProperty.Register(
          "PlotPrimaryXAxisLogarithmically", typeof(bool), typeof(ChartBucketBase), new PropertyMetadata(DEFAULT_PlotPrimaryXAxisLogarithmically, new PropertyChangedCallback(OnPlotPrimaryXAxisLogarithmicallyDependencyPropertyChanged)));
        private const bool DEFAULT_PlotPrimaryXAxisLogarithmically = true;
        /// <summary>
        /// One thin callback per rank, each passing its fixed rank to the shared handler, so the
        /// three X properties differ only in which axis they address.
        /// </summary>
        private static void OnPlotPrimaryXAxisLogarithmicallyDependencyPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            OnPlotXAxisLogarithmicallyDependencyPropertyChanged(AxisRank.Primary, dependencyObject, e);
        }

        public bool PlotSecondaryXAxisLogarithmically
        {
            get { return (bool)GetValue(PlotSecondaryXAxisLogarithmicallyProperty); }
            set { SetValue(PlotSecondaryXAxisLogarithmicallyProperty, value); }
        }
        public static readonly DependencyProperty PlotSecondaryXAxisLogarithmicallyProperty = DependencyProperty.Register(
          "PlotSecondaryXAxisLogarithmically", typeof(bool), typeof(ChartBucketBase), new PropertyMetadata(DEFAULT_PlotSecondaryXAxisLogarithmically, new PropertyChangedCallback(OnPlotSecondaryXAxisLogarithmicallyDependencyPropertyChanged)));
        private const bool DEFAULT_PlotSecondaryXAxisLogarithmically = true;
        private static void OnPlotSecondaryXAxisLogarithmicallyDependencyPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            OnPlotXAxisLogarithmicallyDependencyPropertyChanged(AxisRank.Secondary, dependencyObject, e);
        }

        public bool PlotTertiaryXAxisLogarithmically
        {
            get { return (bool)GetValue(PlotTertiaryXAxisLogarithmicallyProperty); }
            set { SetValue(PlotTertiaryXAxisLogarithmicallyProperty, value); }
        }
        public static readonly DependencyProperty PlotTertiaryXAxisLogarithmicallyProperty = DependencyProperty.Register(
          "PlotTertiaryXAxisLogarithmically", typeof(bool), typeof(ChartBucketBase), new PropertyMetadata(DEFAULT_PlotTertiaryXAxisLogarithmically, new PropertyChangedCallback(OnPlotTertiaryXAxisLogarithmicallyDependencyPropertyChanged)));
        private const bool DEFAULT_PlotTertiaryXAxisLogarithmically = true;
        private static void OnPlotTertiaryXAxisLogarithmicallyDependencyPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            OnPlotXAxisLogarithmicallyDependencyPropertyChanged(AxisRank.Tertiary, dependencyObject, e);
        }

        /// <summary>
        /// Three guards run in order: the extents manager must exist, it must have an X axis of
        /// this rank, and the view model must be set. Only then is IsLogarithmic written, extents
        /// recomputed and the subclass notified. WPF calls this only when the value actually
        /// changes, so copying an equal value in HandleDataContextChanged does nothing. There the
        /// flags are assigned before the managers are rebuilt, so this handler works with whatever
        /// manager already exists at that moment.
        /// </summary>
        private static void OnPlotXAxisLogarithmicallyDependencyPropertyChanged(AxisRank axisRank, DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if ((dependencyObject as ChartBucketBase).axisExtentsManager != null)
            {
                NumericXAxis correspondingAxis = (dependencyObject as ChartBucketBase).axisExtentsManager.GetCorrespondingXAxis(axisRank);
                if (correspondingAxis != null)
                {
                    BucketViewModel bucketViewModel = (dependencyObject as ChartBucketBase).dataContext;
                    if (bucketViewModel != null)
                    {
                        // The write comes before RedefineAxisExtents because
                        // UpdateChartAxisExtents is given these same BucketParameters when it
                        // recomputes extents.
                        bucketViewModel.BucketParameters.GetXAxis(axisRank).IsLogarithmic = (bool)e.NewValue;
                        (dependencyObject as ChartBucketBase).RedefineAxisExtents();
                        (dependencyObject as ChartBucketBase).HandlePlotXAxisLogarithmicallyChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Called after extents have been redefined, so an override sees the axes already rescaled
        /// when it updates its series.
        /// </summary>
        protected abstract void HandlePlotXAxisLogarithmicallyChanged();

        // True by default meaning that the axis will automatically plot a logarithmic scale if
        // the range of values is very large (> 10 times larger than LogarithmicTransitionPlottingThreshold).
        // False means that the axis will plot a linear scale if the range of values is very large.
        // This value is overridable for exponential plots data series measurements.
        public bool PlotPrimaryYAxisLogarithmically
        {
            get { return (bool)GetValue(PlotPrimaryYAxisLogarithmicallyProperty); }
            set { SetValue(PlotPrimaryYAxisLogarithmicallyProperty, value); }
        }
        /// <summary>
        /// Y-axis twins of the X flags: same true default, and callbacks that differ from the X
        /// ones only in the axis direction they address.
        /// </summary>
        public static readonly DependencyProperty PlotPrimaryYAxisLogarithmicallyProperty = DependencyProperty.Register(
          "PlotPrimaryYAxisLogarithmically", typeof(bool), typeof(ChartBucketBase), new PropertyMetadata(DEFAULT_PlotPrimaryYAxisLogarithmically, new PropertyChangedCallback(OnPlotPrimaryYAxisLogarithmicallyDependencyPropertyChanged)));
        private const bool DEFAULT_PlotPrimaryYAxisLogarithmically = true;
        private static void OnPlotPrimaryYAxisLogarithmicallyDependencyPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            OnPlotYAxisLogarithmicallyDependencyPropertyChanged(AxisRank.Primary, dependencyObject, e);
        }

        public bool PlotSecondaryYAxisLogarithmically
        {
            get { return (bool)GetValue(PlotSecondaryYAxisLogarithmicallyProperty); }
            set { SetValue(PlotSecondaryYAxisLogarithmicallyProperty, value); }
        }
        public static readonly DependencyProperty PlotSecondaryYAxisLogarithmicallyProperty = DependencyProperty.Register(
          "PlotSecondaryYAxisLogarithmically", typeof(bool), typeof(ChartBucketBase), new PropertyMetadata(DEFAULT_PlotSecondaryYAxisLogarithmically, new PropertyChangedCallback(OnPlotSecondaryYAxisLogarithmicallyDependencyPropertyChanged)));
        private const bool DEFAULT_PlotSecondaryYAxisLogarithmically = true;
        private static void OnPlotSecondaryYAxisLogarithmicallyDependencyPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            OnPlotYAxisLogarithmicallyDependencyPropertyChanged(AxisRank.Secondary, dependencyObject, e);
        }

        public bool PlotTertiaryYAxisLogarithmically
        {
            get { return (bool)GetValue(PlotTertiaryYAxisLogarithmicallyProperty); }
            set { SetValue(PlotTertiaryYAxisLogarithmicallyProperty, value); }
        }
        public static readonly DependencyProperty PlotTertiaryYAxisLogarithmicallyProperty = DependencyProperty.Register(
          "PlotTertiaryYAxisLogarithmically", typeof(bool), typeof(ChartBucketBase), new PropertyMetadata(DEFAULT_PlotTertiaryYAxisLogarithmically, new PropertyChangedCallback(OnPlotTertiaryYAxisLogarithmicallyDependencyPropertyChanged)));
        private const bool DEFAULT_PlotTertiaryYAxisLogarithmically = true;
        private static void OnPlotTertiaryYAxisLogarithmicallyDependencyPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            OnPlotYAxisLogarithmicallyDependencyPropertyChanged(AxisRank.Tertiary, dependencyObject, e);
        }

        /// <summary>
        /// Same guards and order as the X handler, but it uses GetCorrespondingYAxis and GetYAxis;
        /// parameters are written first, then extents are redefined, then the subclass is notified.
        /// </summary>
        private static void OnPlotYAxisLogarithmicallyDependencyPropertyChanged(AxisRank axisRank, DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if ((dependencyObject as ChartBucketBase).axisExtentsManager != null)
            {
                NumericYAxis correspondingAxis = (dependencyObject as ChartBucketBase).axisExtentsManager.GetCorrespondingYAxis(axisRank);
                if (correspondingAxis != null)
                {
                    BucketViewModel bucketViewModel = (dependencyObject as ChartBucketBase).dataContext;
                    if (bucketViewModel != null)
                    {
                        bucketViewModel.BucketParameters.GetYAxis(axisRank).IsLogarithmic = (bool)e.NewValue;
                        (dependencyObject as ChartBucketBase).RedefineAxisExtents();
                        (dependencyObject as ChartBucketBase).HandlePlotYAxisLogarithmicallyChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Y-axis counterpart of HandlePlotXAxisLogarithmicallyChanged, likewise called only after
        /// the extents have been recomputed.
        /// </summary>
        protected abstract void HandlePlotYAxisLogarithmicallyChanged();
        #endregion

        // True by default meaning that the chart will display a series legend.
        // False means that the chart will not display a series legend.
        public bool ShowLegend
        {
            get { return (bool)GetValue(ShowLegendProperty); }
            set { SetValue(ShowLegendProperty, value); }
        }
        /// <summary>
        /// No change callback; the value is copied from BucketParameters.ShowLegend in
        /// HandleDataContextChanged, and this class does nothing further when it changes.
        /// </summary>
        public static readonly DependencyProperty ShowLegendProperty = DependencyProperty.Register(
          "ShowLegend", typeof(bool), typeof(ChartBucketBase), new PropertyMetadata(DEFAULT_ShowLegend));
        private const bool DEFAULT_ShowLegend = true;

        // True by default meaning that the chart will display a watermark, if defined.
        // False means that the chart will not display a watermark.
        public bool ShowWatermark
        {
            get { return (bool)GetValue(ShowWatermarkProperty); }
            set { SetValue(ShowWatermarkProperty, value); }
        }
        /// <summary>
        /// Defaults to false even though the comment above says the watermark shows by default;
        /// HandleDataContextChanged overwrites it with BucketParameters.ShowWatermark.
        /// </summary>
        public static readonly DependencyProperty ShowWatermarkProperty = DependencyProperty.Register(
          "ShowWatermark", typeof(bool), typeof(ChartBucketBase), new PropertyMetadata(DEFAULT_ShowWatermark));
        private const bool DEFAULT_ShowWatermark = false;
        #endregion

        #region Event Handlers
        /// <summary>
        /// Copies display and axis settings from the new view model onto the dependency properties,
        /// then builds fresh managers if the chart is already known. On a null data context nothing
        /// is reset, so the earlier managers and property values remain.
        /// </summary>
        protected override void HandleDataContextChanged()
        {
            if (dataContext != null)
            {
                this.ShowLegend = dataContext.BucketParameters.ShowLegend;
                this.ShowWatermark = dataContext.BucketParameters.ShowWatermark;
                this.AllowPrimaryXAxisScalingChoice = dataContext.BucketParameters.GetXAxis(AxisRank.Primary).AllowScalingChoice;
                this.PlotPrimaryXAxisLogarithmically = dataContext.BucketParameters.GetXAxis(AxisRank.Primary).IsLogarithmic;
                this.AllowSecondaryXAxisScalingChoice = dataContext.BucketParameters.GetXAxis(AxisRank.Secondary).AllowScalingChoice;
                this.PlotSecondaryXAxisLogarithmically = dataContext.BucketParameters.GetXAxis(AxisRank.Secondary).IsLogarithmic;
                this.AllowTertiaryXAxisScalingChoice = dataContext.BucketParameters.GetXAxis(AxisRank.Tertiary).AllowScalingChoice;
                this.PlotTertiaryXAxisLogarithmically = dataContext.BucketParameters.GetXAxis(AxisRank.Tertiary).IsLogarithmic;
                this.AllowPrimaryYAxisScalingChoice = dataContext.BucketParameters.GetYAxis(AxisRank.Primary).AllowScalingChoice;
                this.PlotPrimaryYAxisLogarithmically = dataContext.BucketParameters.GetYAxis(AxisRank.Primary).IsLogarithmic;
                this.AllowSecondaryYAxisScalingChoice = dataContext.BucketParameters.GetYAxis(AxisRank.Secondary).AllowScalingChoice;
                this.PlotSecondaryYAxisLogarithmically = dataContext.BucketParameters.GetYAxis(AxisRank.Secondary).IsLogarithmic;
                this.AllowTertiaryYAxisScalingChoice = dataContext.BucketParameters.GetYAxis(AxisRank.Tertiary).AllowScalingChoice;
                this.PlotTertiaryYAxisLogarithmically = dataContext.BucketParameters.GetYAxis(AxisRank.Tertiary).IsLogarithmic;
                // When the template has not been applied yet chart is null, so this step is
                // skipped and OnApplyTemplate builds the managers once it finds the chart.
                if (chart != null)
                {
                    axisExtentsManager = new AxisExtentsManager(chart, dataContext.BucketParameters, FindResource);
                    annotationManager = new AnnotationManager(dataContext.BucketParameters, annotationsCanvas);
                }
                // Gives the dock to the view model; OnApplyTemplate repeats this for the case
                // where the template is applied after the data context is set.
                if (dock != null)
                    dataContext.CorrespondingXamDock = dock;
            }
        }

        /// <summary>
        /// Reconnects chart events and then asks the subclass to load data, so each reload starts
        /// with handlers attached to the current chart.
        /// </summary>
        protected override void HandleLoaded()
        {
            if (chart != null)
            {
                // Reattaches what HandleUnloaded detached; detaching first keeps the handlers
                // attached in OnApplyTemplate from being attached twice.
                chart.WindowRectChanged -= Chart_WindowRectChanged;
                chart.GridAreaRectChanged -= Chart_GridAreaRectChanged;
                chart.WindowRectChanged += Chart_WindowRectChanged;
                chart.GridAreaRectChanged += Chart_GridAreaRectChanged;
            }
            // Passing 0 as the current collection ID makes any nonzero ID count as new. For
            // example, with ResultCollectionID 5 the subclass clears its existing series before
            // syncing, while with ID 0 it syncs into them without clearing.
            this.HandleNewDataAvailable(dataContext.ResultCollectionID, 0, dataContext.AllowObsoleteDataToPersist);
        }

        /// <summary>
        /// Only the chart handlers are detached here; they are attached again in HandleLoaded.
        /// </summary>
        protected override void HandleUnloaded()
        {
            if (chart != null)
            {
                chart.WindowRectChanged -= Chart_WindowRectChanged;
                // Happens after WindowRectChanged
                chart.GridAreaRectChanged -= Chart_GridAreaRectChanged;
            }
        }
        #endregion

        #region XamDataChart methods and properties
        /// <summary>
        /// Resolves the named template parts and wires chart events. PART_Chart and PART_Dock are
        /// required and throw when missing; the remaining lookups use as casts, which give null for
        /// an element that is missing or of a different type.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Get the XamDataChart from the template.
            this.chart = this.Template.FindName("PART_Chart", this) as XamDataChart;

            if (this.chart == null)
                throw new Exception("PART_Chart template is missing!");

            // Handle events on the chart.
            chart.WindowRectChanged += Chart_WindowRectChanged;
            // Last place that gets called at init time, so we draw the plot here.
            chart.GridAreaRectChanged += Chart_GridAreaRectChanged;

            // Get the XamDock from the template.
            this.dock = this.Template.FindName("PART_Dock", this) as XamDock;
            if (dock == null)
                throw new Exception("PART_Dock template is missing!");

            watermarkCanvas = this.Template.FindName("watermarkCanvas", this) as System.Windows.Controls.Canvas;
            annotationsCanvas = this.Template.FindName("annotationsCanvas", this) as System.Windows.Controls.Canvas;
            popup = this.Template.FindName("PART_Popup", this) as Popup;
            popupSeriesTitle = this.Template.FindName("Popup_SeriesTitle", this) as TextBlock;
            popupDataPointCoordinates = this.Template.FindName("Popup_DataPointCoordinates", this) as TextBlock;
            // Setting a local null stops the popup from inheriting the bucket's view model as its
            // data context.
            popup.DataContext = null;

            // Covers a data context that arrived before the template: HandleDataContextChanged
            // skipped building the managers then, because chart was still null.
            if (this.dataContext != null)
            {
                axisExtentsManager = new AxisExtentsManager(this.chart, dataContext.BucketParameters, FindResource);
                annotationManager = new AnnotationManager(dataContext.BucketParameters, annotationsCanvas);
            }
            if (dock != null && dataContext != null)
                dataContext.CorrespondingXamDock = dock;
        }

        /// <summary>
        /// Both chart events lead to the same recalculation, since a resize of the plot area and a
        /// zoom or pan of the chart window each change how data maps onto the axes.
        /// </summary>
        private void Chart_GridAreaRectChanged(object sender, RectChangedEventArgs e)
        {
            this.HandleAxisExtentsOrChartSizeChanged();
        }

        private void Chart_WindowRectChanged(object sender, RectChangedEventArgs e)
        {
            this.HandleAxisExtentsOrChartSizeChanged();
        }

        /// <summary>
        /// Protected entry point that lets subclasses ask for a recalculation after loading data;
        /// DataPointHistoryChart calls it at the end of HandleNewDataAvailable.
        /// </summary>
        protected void HandleAxisExtentsOrChartSizeChanged()
        {
            this.RedefineAxisExtents();
        }

        /// <summary>
        /// Does nothing without a data context or chart. When both exist it relies on the managers
        /// having been built, which HandleDataContextChanged and OnApplyTemplate ensure in that
        /// same situation.
        /// </summary>
        private void RedefineAxisExtents()
        {
            if (dataContext != null)
            {
                if (this.chart != null)
                {
                    this.axisExtentsManager.UpdateChartAxisExtents(dataContext.BucketParameters, this.chart.ViewportRect, this.chart.WindowRect);
                    // The axis lookups are passed as delegates so the annotation manager can find
                    // the axis of any rank, which by now already carries the extents set on the
                    // line above.
                    this.annotationManager.RedrawAnnotations(this.chart.ViewportRect, this.chart.WindowRect, axisExtentsManager.GetCorrespondingXAxis, axisExtentsManager.GetCorrespondingYAxis);
                }
            }
        }
        #endregion

        /// <summary>
        /// Turns a chart axis type into the unit type that subclasses give to cursor managers.
        /// Impedance becomes Resistance, and any type not listed falls through to None.
        /// </summary>
        protected static SIUnitType AxisTypeToSIUnitType(AxisType axisType)
        {
            switch (axisType)
            {
                case AxisType.Current:
                    return SIUnitType.Current;

                case AxisType.Impedance:
                    return SIUnitType.Resistance;

                case AxisType.Time:
                    return SIUnitType.Time;

                case AxisType.Voltage:
                    return SIUnitType.Voltage;

                default:
                    return SIUnitType.None;
            }
        }
    }
}
