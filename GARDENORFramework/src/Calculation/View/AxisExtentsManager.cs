/*
 * Keeps six AxisExtents trackers, one X and one Y for each of the primary, secondary and tertiary
 * ranks, and ties each one to an Infragistics chart axis. The constructor creates the trackers and
 * then builds a numeric axis for every visible axis in the chart bucket, binding it to the tracker
 * of the same kind and rank. Callers add curves, waveforms or raw series under a name to the X and
 * Y trackers of the ranks they choose, and can remove series by name or reset every tracker.
 * UpdateChartAxisExtents then asks each tracker that has a bound axis for linear or logarithmic
 * limits, following the bucket's current setting, and writes them onto that axis.
 */
using Infragistics.Controls.Charts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using GARDENOR.Math.DataTypes;
using GARDENOR.Framework.Extensions;
using log4net;

namespace GARDENOR.Framework.Calculation.View
{
    public class AxisExtentsManager
    {
        /// <summary>
        /// The trackers must exist before InitializeChart runs, because it resets them and looks
        /// them up by kind and rank to bind the axes it creates.
        /// </summary>
        public AxisExtentsManager(XamDataChart chart, IChartBucket chartBucket, Func<string, object> chartControlFindResourceFunc)
        {
            _Axes = new List<AxisExtents>();
            
            _Axes.Add(new XAxisExtents(AxisRank.Primary));
            _Axes.Add(new XAxisExtents(AxisRank.Secondary));
            _Axes.Add(new XAxisExtents(AxisRank.Tertiary));

            _Axes.Add(new YAxisExtents(AxisRank.Primary));
            _Axes.Add(new YAxisExtents(AxisRank.Secondary));
            _Axes.Add(new YAxisExtents(AxisRank.Tertiary));

            InitializeChart(chart, chartBucket, chartControlFindResourceFunc);
        }

        /// <summary>
        /// Each (x, y) pair of the curve becomes a DataPointWithAbsOption. yIsAbsolute is passed as
        /// the fourth argument and the third is always false.
        /// </summary>
        public void AddCurveToExtentCalculations(Curve curve, AxisRank xAxisRank, AxisRank yAxisRank, string seriesName, bool yIsAbsolute)
        {
            var series = curve.DataPoints.Select(dp => new DataPointWithAbsOption(dp.Item1, dp.Item2, false, yIsAbsolute));

            AddSeriesToExtentCalculations(series, xAxisRank, yAxisRank, seriesName);
        }

        /// <summary>
        /// Works like the curve overload, but both flags are false.
        /// </summary>
        public void AddWaveformToExtentCalculations(Waveform waveform, AxisRank xAxisRank, AxisRank yAxisRank, string seriesName)
        {
            var series = waveform.DataPoints.Select(dp => new DataPointWithAbsOption(dp.Item1, dp.Item2, false, false));

            AddSeriesToExtentCalculations(series, xAxisRank, yAxisRank, seriesName);
        }

        /// <summary>
        /// The same points go to both the X tracker of xAxisRank and the Y tracker of yAxisRank,
        /// under one series name, so a later removal by that name affects both. Count() enumerates
        /// the sequence. An empty sequence returns before either tracker is touched. A lazy Select
        /// sequence is enumerated again by each tracker.
        /// </summary>
        public void AddSeriesToExtentCalculations(IEnumerable<DataPointWithAbsOption> dataPoints, AxisRank xAxisRank, AxisRank yAxisRank, string seriesName)
        {
            if (dataPoints.Count() == 0)
                return;

            var xAxis = (XAxisExtents)_Axes.First(ae => (ae is XAxisExtents) && ae.Rank == xAxisRank);
            xAxis.AddSeriesToExtentCalculations(dataPoints, seriesName);

            var yAxis = (YAxisExtents)_Axes.First(ae => (ae is YAxisExtents) && ae.Rank == yAxisRank);
            yAxis.AddSeriesToExtentCalculations(dataPoints, seriesName);
        }

        /// <summary>
        /// Returns the chart axis bound to this tracker. InitializeChart assigns it only when the
        /// bucket's matching axis is visible.
        /// </summary>
        public NumericXAxis GetCorrespondingXAxis(AxisRank rank)
        {
            var xAxis = (XAxisExtents)_Axes.First(ae => (ae is XAxisExtents) && ae.Rank == rank);
            return xAxis.XAxis;
        }

        public NumericYAxis GetCorrespondingYAxis(AxisRank rank)
        {
            var yAxis = (YAxisExtents)_Axes.First(ae => (ae is YAxisExtents) && ae.Rank == rank);
            return yAxis.YAxis;
        }

        /// <summary>
        /// Every tracker is asked to drop the names, so a series is removed whichever ranks it was
        /// added under.
        /// </summary>
        public void RemoveSeriesesFromExtentCalculations(IEnumerable<string> seriesNames)
        {
            foreach (var axis in _Axes)
            {
                axis.RemoveSeriesesFromCalculations(seriesNames);
            }
        }

        /// <summary>
        /// Clears the data in all six trackers. InitializeChart also calls this before binding new
        /// axes.
        /// </summary>
        public void ResetExtents()
        {
            foreach (var axis in _Axes)
            {
                axis.Reset();
            }
        }
		
		/// <summary>
		/// For callers without a live viewport: passes a fixed 300 by 200 viewport and a 0,0,1,1
		/// zoom rectangle to the full overload.
		/// </summary>
		public void UpdateChartAxisExtents(IChartBucket chartBucket)
		{
			var viewportRect = new Rect(0,0,300,200);
			var zoomRect = new Rect(0,0,1,1);
			
			UpdateChartAxisExtents(chartBucket,viewportRect, zoomRect);
		}
		
        /// <summary>
        /// Returns without changing any axis when there is no bucket or the viewport width or
        /// height is infinite or NaN. Otherwise, for every tracker with a bound axis, the linear or
        /// logarithmic choice is read from the bucket axis on each call. So a change to
        /// IsLogarithmic in the bucket is applied here without rebuilding the axes.
        /// </summary>
        public void UpdateChartAxisExtents(IChartBucket chartBucket, Rect viewportRect, Rect zoomRect)
        {
            if (chartBucket == null || Double.IsInfinity(viewportRect.Height) || Double.IsInfinity(viewportRect.Width) || Double.IsNaN(viewportRect.Height) || Double.IsNaN(viewportRect.Width))
                return;

            foreach (var axis in _Axes)
            {
                // X AXIS
                if (axis is XAxisExtents)
                {
                    ChartAxis safeChartAxis = null;
                    // Maps the tracker's rank to the bucket's settings for the same X axis.
                    switch (axis.Rank)
                    {
                        case AxisRank.Primary:
                            safeChartAxis = chartBucket.PrimaryXAxis;
                            break;
                        case AxisRank.Secondary:
                            safeChartAxis = chartBucket.SecondaryXAxis;
                            break;
                        case AxisRank.Tertiary:
                            safeChartAxis = chartBucket.TertiaryXAxis;
                            break;
                    }

                    XAxisExtents xAxis = axis as XAxisExtents;
                    // Trackers whose axis was not created at initialization are skipped.
                    if (xAxis.XAxis != null)
                    {
                        if (!safeChartAxis.IsLogarithmic)
                        {
                            // On a linear scale, the tracker's min, max and spacing become the
                            // axis limits and interval, and the scale mode is set to Normal.
                            var axisExtentItems = xAxis.CalculateLinearMinMaxInterval(safeChartAxis, viewportRect, zoomRect);
                            xAxis.XAxis.ScaleMode = NumericScaleMode.Normal;
                            xAxis.XAxis.IsLogarithmic = false;
                            xAxis.XAxis.MaximumValue = axisExtentItems.Max;
                            xAxis.XAxis.MinimumValue = axisExtentItems.Min;
                            xAxis.XAxis.Interval = axisExtentItems.Spacing;
                        }
                        else
                        {
                            // On a logarithmic scale, only min and max are taken; the interval is
                            // written as 0.
                            var axisExtentItems = xAxis.CalculateLogarithmicMinMaxInterval(safeChartAxis, viewportRect, zoomRect);
                            xAxis.XAxis.ScaleMode = NumericScaleMode.Logarithmic;
                            xAxis.XAxis.IsLogarithmic = true;
                            xAxis.XAxis.MaximumValue = axisExtentItems.Max;
                            xAxis.XAxis.MinimumValue = axisExtentItems.Min;
                            xAxis.XAxis.Interval = 0;
                        }
                    }
                }
                // Y AXIS
                else if (axis is YAxisExtents)
                {
                    ChartAxis safeChartAxis = null;
                    // Same rank mapping as the X branch, against the bucket's Y axis settings.
                    switch (axis.Rank)
                    {
                        case AxisRank.Primary:
                            safeChartAxis = chartBucket.PrimaryYAxis;
                            break;
                        case AxisRank.Secondary:
                            safeChartAxis = chartBucket.SecondaryYAxis;
                            break;
                        case AxisRank.Tertiary:
                            safeChartAxis = chartBucket.TertiaryYAxis;
                            break;
                    }

                    YAxisExtents yAxis = axis as YAxisExtents;
                    if (yAxis.YAxis != null)
                    {
                        // The Y branch follows the X branch step for step: linear copies min, max
                        // and spacing, and logarithmic copies min and max with interval 0.
                        if (!safeChartAxis.IsLogarithmic)
                        {
                            var axisExtentItems = yAxis.CalculateLinearMinMaxInterval(safeChartAxis, viewportRect, zoomRect);
                            yAxis.YAxis.ScaleMode = NumericScaleMode.Normal;
                            yAxis.YAxis.IsLogarithmic = false;
                            yAxis.YAxis.MaximumValue = axisExtentItems.Max;
                            yAxis.YAxis.MinimumValue = axisExtentItems.Min;
                            yAxis.YAxis.Interval = axisExtentItems.Spacing;
                        }
                        else
                        {
                            var axisExtentItems = yAxis.CalculateLogarithmicMinMaxInterval(safeChartAxis, viewportRect, zoomRect);
                            yAxis.YAxis.ScaleMode = NumericScaleMode.Logarithmic;
                            yAxis.YAxis.IsLogarithmic = true;
                            yAxis.YAxis.MaximumValue = axisExtentItems.Max;
                            yAxis.YAxis.MinimumValue = axisExtentItems.Min;
                            yAxis.YAxis.Interval = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Axes already on the chart are cleared first, so repeated initialization does not stack
        /// old axes, and the trackers are reset. Each visible bucket axis then gets a new numeric
        /// axis with its label position and scale mode. Bounds are set only where the bucket
        /// requires them. A label resource is looked up by the label's alignment and the axis type.
        /// The axis is bound to its tracker and added to the chart. Hidden axes create nothing, and
        /// their trackers stay unbound.
        /// </summary>
        private void InitializeChart(XamDataChart chart, IChartBucket chartBucket, Func<string, object> findResourceFunc)
        {
            chart.ThrowIfNull("chart");
            chartBucket.ThrowIfNull("chartBucket");
            findResourceFunc.ThrowIfNull("findResourceFunc");

            chart.Axes.Clear();

            this.ResetExtents();

            // X Primary
            if (chartBucket.PrimaryXAxis.IsVisible)
            {
                NumericXAxis axis = new NumericXAxis();
                axis.LabelSettings = new AxisLabelSettings();
                axis.LabelSettings.Location = AxisLabelsLocation.OutsideBottom;
                axis.ScaleMode = chartBucket.PrimaryXAxis.IsLogarithmic ? NumericScaleMode.Logarithmic : NumericScaleMode.Normal;
                // Double.MaxValue for the required minimum, and Double.MinValue for the required
                // maximum, mean no bound is set, so the axis keeps its own default.
                if (chartBucket.PrimaryXAxis.RequiredMinimumValue != Double.MaxValue)
                {
                    axis.MinimumValue = (chartBucket.PrimaryXAxis.RequiredMinimumValue);
                }
                if (chartBucket.PrimaryXAxis.RequiredMaximumValue != Double.MinValue)
                {
                    axis.MaximumValue = (chartBucket.PrimaryXAxis.RequiredMaximumValue);
                }
                // Only Current, Time and Voltage get a label resource. Any other axis type leaves
                // Label unset.
                switch (chartBucket.PrimaryXAxis.AxisType)
                {
                    case AxisType.Current:
                        axis.Label = findResourceFunc.Invoke("CurrentLabelAlignCenter");
                        break;
                    case AxisType.Time:
                        axis.Label = findResourceFunc.Invoke("TimeLabelAlignCenter");
                        break;
                    case AxisType.Voltage:
                        axis.Label = findResourceFunc.Invoke("VoltageLabelAlignCenter");
                        break;
                }

                XAxisExtents xAxisExtents = (XAxisExtents)_Axes.First(ae => (ae is XAxisExtents) && ae.Rank == AxisRank.Primary);
                xAxisExtents.XAxis = axis;

                chart.Axes.Add(axis);
            }

            // X Secondary
            if (chartBucket.SecondaryXAxis.IsVisible)
            {
                NumericXAxis axis = new NumericXAxis();
                axis.LabelSettings = new AxisLabelSettings();
                // Secondary and tertiary X axes place their labels above the plot; the primary one
                // places them below.
                axis.LabelSettings.Location = AxisLabelsLocation.OutsideTop;
                axis.ScaleMode = chartBucket.SecondaryXAxis.IsLogarithmic ? NumericScaleMode.Logarithmic : NumericScaleMode.Normal;
                if (chartBucket.SecondaryXAxis.RequiredMinimumValue != Double.MaxValue)
                {
                    axis.MinimumValue = (chartBucket.SecondaryXAxis.RequiredMinimumValue);
                }
                if (chartBucket.SecondaryXAxis.RequiredMaximumValue != Double.MinValue)
                {
                    axis.MaximumValue = (chartBucket.SecondaryXAxis.RequiredMaximumValue);
                }
                switch (chartBucket.SecondaryXAxis.AxisType)
                {
                    case AxisType.Current:
                        axis.Label = findResourceFunc.Invoke("CurrentLabelAlignCenter");
                        break;
                    case AxisType.Time:
                        axis.Label = findResourceFunc.Invoke("TimeLabelAlignCenter");
                        break;
                    case AxisType.Voltage:
                        axis.Label = findResourceFunc.Invoke("VoltageLabelAlignCenter");
                        break;
                }

                XAxisExtents xAxisExtents = (XAxisExtents)_Axes.First(ae => (ae is XAxisExtents) && ae.Rank == AxisRank.Secondary);
                xAxisExtents.XAxis = axis;

                chart.Axes.Add(axis);
            }

            // X Tertiary
            if (chartBucket.TertiaryXAxis.IsVisible)
            {
                NumericXAxis axis = new NumericXAxis();
                axis.LabelSettings = new AxisLabelSettings();
                axis.LabelSettings.Location = AxisLabelsLocation.OutsideTop;
                axis.ScaleMode = chartBucket.TertiaryXAxis.IsLogarithmic ? NumericScaleMode.Logarithmic : NumericScaleMode.Normal;
                if (chartBucket.TertiaryXAxis.RequiredMinimumValue != Double.MaxValue)
                {
                    axis.MinimumValue = (chartBucket.TertiaryXAxis.RequiredMinimumValue);
                }
                if (chartBucket.TertiaryXAxis.RequiredMaximumValue != Double.MinValue)
                {
                    axis.MaximumValue = (chartBucket.TertiaryXAxis.RequiredMaximumValue);
                }
                switch (chartBucket.TertiaryXAxis.AxisType)
                {
                    case AxisType.Current:
                        axis.Label = findResourceFunc.Invoke("CurrentLabelAlignCenter");
                        break;
                    case AxisType.Time:
                        axis.Label = findResourceFunc.Invoke("TimeLabelAlignCenter");
                        break;
                    case AxisType.Voltage:
                        axis.Label = findResourceFunc.Invoke("VoltageLabelAlignCenter");
                        break;
                }

                XAxisExtents xAxisExtents = (XAxisExtents)_Axes.First(ae => (ae is XAxisExtents) && ae.Rank == AxisRank.Tertiary);
                xAxisExtents.XAxis = axis;

                chart.Axes.Add(axis);
            }

            // Y Primary
            if (chartBucket.PrimaryYAxis.IsVisible)
            {
                NumericYAxis axis = new NumericYAxis();
                axis.LabelSettings = new AxisLabelSettings();
                // The primary Y axis puts its labels on the left, uses the right-aligned label
                // resources and sets a label extent of 55.
                axis.LabelSettings.Location = AxisLabelsLocation.OutsideLeft;
                axis.ScaleMode = chartBucket.PrimaryYAxis.IsLogarithmic ? NumericScaleMode.Logarithmic : NumericScaleMode.Normal;
                if (chartBucket.PrimaryYAxis.RequiredMinimumValue != Double.MaxValue)
                {
                    axis.MinimumValue = (chartBucket.PrimaryYAxis.RequiredMinimumValue);
                }
                if (chartBucket.PrimaryYAxis.RequiredMaximumValue != Double.MinValue)
                {
                    axis.MaximumValue = (chartBucket.PrimaryYAxis.RequiredMaximumValue);
                }
                switch (chartBucket.PrimaryYAxis.AxisType)
                {
                    case AxisType.Current:
                        axis.Label = findResourceFunc.Invoke("CurrentLabelAlignRight");
                        break;
                    case AxisType.Time:
                        axis.Label = findResourceFunc.Invoke("TimeLabelAlignRight");
                        break;
                    case AxisType.Voltage:
                        axis.Label = findResourceFunc.Invoke("VoltageLabelAlignRight");
                        break;
                }
                axis.LabelSettings.Extent = 55;
                YAxisExtents yAxisExtents = (YAxisExtents)_Axes.First(ae => (ae is YAxisExtents) && ae.Rank == AxisRank.Primary);
                yAxisExtents.YAxis = axis;

                chart.Axes.Add(axis);
            }

            // Y Secondary
            if (chartBucket.SecondaryYAxis.IsVisible)
            {
                NumericYAxis axis = new NumericYAxis();
                axis.LabelSettings = new AxisLabelSettings();
                // Secondary and tertiary Y axes put their labels on the right and use the
                // left-aligned label resources.
                axis.LabelSettings.Location = AxisLabelsLocation.OutsideRight;
                axis.ScaleMode = chartBucket.SecondaryYAxis.IsLogarithmic ? NumericScaleMode.Logarithmic : NumericScaleMode.Normal;
                if (chartBucket.SecondaryYAxis.RequiredMinimumValue != Double.MaxValue)
                {
                    axis.MinimumValue = (chartBucket.SecondaryYAxis.RequiredMinimumValue);
                }
                if (chartBucket.SecondaryYAxis.RequiredMaximumValue != Double.MinValue)
                {
                    axis.MaximumValue = (chartBucket.SecondaryYAxis.RequiredMaximumValue);
                }
                switch (chartBucket.SecondaryYAxis.AxisType)
                {
                    case AxisType.Current:
                        axis.Label = findResourceFunc.Invoke("CurrentLabelAlignLeft");
                        break;
                    case AxisType.Time:
                        axis.Label = findResourceFunc.Invoke("TimeLabelAlignLeft");
                        break;
                    case AxisType.Voltage:
                        axis.Label = findResourceFunc.Invoke("VoltageLabelAlignLeft");
                        break;
                }

                // Chart padding is set to zero whenever a secondary or tertiary Y axis is visible.
                chart.Padding = new Thickness(0);

                YAxisExtents yAxisExtents = (YAxisExtents)_Axes.First(ae => (ae is YAxisExtents) && ae.Rank == AxisRank.Secondary);
                yAxisExtents.YAxis = axis;

                chart.Axes.Add(axis);
            }

            // Y Tertiary
            if (chartBucket.TertiaryYAxis.IsVisible)
            {
                NumericYAxis axis = new NumericYAxis();
                axis.LabelSettings = new AxisLabelSettings();
                axis.LabelSettings.Location = AxisLabelsLocation.OutsideRight;
                axis.ScaleMode = chartBucket.TertiaryYAxis.IsLogarithmic ? NumericScaleMode.Logarithmic : NumericScaleMode.Normal;
                if (chartBucket.TertiaryYAxis.RequiredMinimumValue != Double.MaxValue)
                {
                    axis.MinimumValue = (chartBucket.TertiaryYAxis.RequiredMinimumValue);
                }
                if (chartBucket.TertiaryYAxis.RequiredMaximumValue != Double.MinValue)
                {
                    axis.MaximumValue = (chartBucket.TertiaryYAxis.RequiredMaximumValue);
                }
                switch (chartBucket.TertiaryYAxis.AxisType)
                {
                    case AxisType.Current:
                        axis.Label = findResourceFunc.Invoke("CurrentLabelAlignLeft");
                        break;
                    case AxisType.Time:
                        axis.Label = findResourceFunc.Invoke("TimeLabelAlignLeft");
                        break;
                    case AxisType.Voltage:
                        axis.Label = findResourceFunc.Invoke("VoltageLabelAlignLeft");
                        break;
                }

                chart.Padding = new Thickness(0);

                YAxisExtents yAxisExtents = (YAxisExtents)_Axes.First(ae => (ae is YAxisExtents) && ae.Rank == AxisRank.Tertiary);
                yAxisExtents.YAxis = axis;

                chart.Axes.Add(axis);
            }
        }

        /// <summary>
        /// The six trackers are created once in the constructor and found by kind (XAxisExtents or
        /// YAxisExtents) and AxisRank.
        /// </summary>
        private List<AxisExtents> _Axes;

        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
