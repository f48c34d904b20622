using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Controls.Charts;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math;

namespace GARDENOR.Framework.Calculation.View
{
    /// <summary>
    /// Manages the creation and updating of the data point history series for a specified output parameter.
    /// </summary>
    public class DataPointHistorySeriesManager
    {
        // an instance of AxisExtentsManager that is shared with other series in the same bucket
        private AxisExtentsManager axisExtentsManager;

        // an instance of BucketParameters that is shared with other series in the same bucket
        private BucketParameters bucketParameters;

        // positive integers that serve as event numbers are added to this collection when
        // synching this series. This is used to check whether a data point has already been
        // added this series
        private HashSet<int> eventNumbersCurrentlyDisplayed = new HashSet<int>();

        // positive integers that serve as event numbers are added to the back of this queue
        // in the same order as they are presented
        private Queue<int> eventNumbersDisplayOrder = new Queue<int>();

        // the observable collection of data points to be used by the series;
        // note that the data points are wrapped in a class that also contains the
        // IsAbsolute properties to handle the the naked exponent syndrome for scientific
        // notation charts with logarithmic axes
        private RangeObservableCollection<DataPointWithAbsOption> seriesItemsSource;

        /// <summary>
        /// Constructs a DataPointHistorySeriesManager instance for a specified output parameter.
        /// </summary>
        /// <param name="outputParameters">Output parameter for which series is created.</param>
        /// <param name="bucketParameters">Shared bucket parameters instance.</param>
        /// <param name="axisExtentsManager">Shared axis extents manager instance.</param>
        public DataPointHistorySeriesManager(OutputParameters outputParameters,
            BucketParameters bucketParameters, AxisExtentsManager axisExtentsManager)
        {
            this.bucketParameters = bucketParameters;
            this.OutputParameters = outputParameters;
            this.axisExtentsManager = axisExtentsManager;
            this.seriesItemsSource = new RangeObservableCollection<DataPointWithAbsOption>();
            // The member paths bind to the display values of the wrapper rather than the raw
            // coordinates, so switching absolute mode changes what is plotted without rebuilding
            // the points.
            this.Series = new ScatterLineSeries()
            {
                Thickness = 2.0,
                MarkerType = bucketParameters.ShowDataPointMarkers ?
                    MarkerType.Circle : MarkerType.None,
                XMemberPath = "DisplayX",
                YMemberPath = "DisplayY"
            };

            // The abbreviated name is preferred and the full name is used only when no
            // abbreviation is set.
            string seriesName = this.OutputParameters.NameAbbreviated ?? this.OutputParameters.Name;
            this.Series.Title = seriesName; // for the charts legend embedded into infragistics
            this.Series.ToolTip = seriesName;

            this.Series.XAxis = axisExtentsManager.GetCorrespondingXAxis(
                this.OutputParameters.XAxisRank);
            this.Series.YAxis = axisExtentsManager.GetCorrespondingYAxis(
                this.OutputParameters.YAxisRank);

            this.Series.ItemsSource = this.seriesItemsSource;
        }


        /// <summary>
        /// Returns the current history of data points.
        /// </summary>
        public IEnumerable<DataPointWithAbsOption> DataPointsHistory
        {
            get
            {
                // A copy is returned so callers cannot change the plotted collection or break an
                // enumeration when a sync adds points.
                return this.seriesItemsSource.ToList();
            }
        }


        /// <summary>
        /// Gets the output parameters configuration for the series being managed.
        /// </summary>
        public OutputParameters OutputParameters { get; private set; }


        /// <summary>
        /// Gets the scatter line series instance for inclusion in plots.
        /// </summary>
        public ScatterLineSeries Series { get; private set; }


        /// <summary>
        /// Clears the collections used to track currently displayed event numbers and display
        /// order, as well as the collection of data points for the series.
        /// </summary>
        public void ClearSeries()
        {
            // All three collections are cleared together; leaving an event number behind would
            // stop that event from ever being re-added by SyncSeries.
            this.eventNumbersCurrentlyDisplayed.Clear();
            this.eventNumbersDisplayOrder.Clear();
            this.seriesItemsSource.Clear();
        }


        /// <summary>
        /// Adds the data points of events that are not yet displayed in the series.
        /// </summary>
        /// <param name="bucketOutputData">Output data holding the data history of the bucket.</param>
        public void SyncSeries(BucketOutputData bucketOutputData)
        {
            // Notification stays suppressed from the first new point until the end of the loop, so
            // the chart gets one batched update per sync, not one per point; when nothing is new,
            // the flag is never touched.
            var anyDataAdded = false;
            foreach (var eventData in bucketOutputData.DataHistory)
            {
                // Events already shown are skipped by number, so calling this repeatedly with a
                // growing history adds each point only once; duplicate keys within one pass are
                // also added only once.
                if (!this.eventNumbersCurrentlyDisplayed.Contains(eventData.Key))
                {
                    if (!anyDataAdded)
                    {
                        anyDataAdded = true;
                        this.seriesItemsSource.SuppressNotification = true;
                    }
                    this.eventNumbersCurrentlyDisplayed.Add(eventData.Key);
                    this.eventNumbersDisplayOrder.Enqueue(eventData.Key);
                    // The cast assumes every history value is a DataPoint; any other value type
                    // throws here and leaves notification suppressed.
                    var dataPoint = (DataPoint)eventData.Value;
                    // New points take their display modes from the current axes in the bucket
                    // parameters, as the log-change handlers below do, so the whole line uses one
                    // mode.
                    this.seriesItemsSource.Add(
                        new DataPointWithAbsOption(dataPoint.X, dataPoint.Y,
                        bucketParameters.GetXAxis(this.OutputParameters.XAxisRank).IsLogarithmic,
                        bucketParameters.GetYAxis(this.OutputParameters.YAxisRank).IsLogarithmic));
                }
            }
            if (anyDataAdded)
            {
                // Turning suppression off again is what lets the chart see the batch added above.
                this.seriesItemsSource.SuppressNotification = false;
            }
        }


        /// <summary>
        /// Updates the X display mode of all data points after the X axis logarithmic setting changed.
        /// </summary>
        public void HandlePlotXAxisLogarithmicallyChanged()
        {
            // The axis is read from the shared bucket parameters by rank, so every series on the
            // same axis switches mode consistently.
            var chartAxis = bucketParameters.GetXAxis(this.OutputParameters.XAxisRank);
            foreach (var pointWrapper in this.seriesItemsSource)
            {
                pointWrapper.XIsAbsolute = chartAxis.IsLogarithmic;
            }
        }


        /// <summary>
        /// Updates the Y display mode of all data points after the Y axis logarithmic setting changed.
        /// </summary>
        public void HandlePlotYAxisLogarithmicallyChanged()
        {
            var chartAxis = bucketParameters.GetYAxis(this.OutputParameters.YAxisRank);
            foreach (var pointWrapper in this.seriesItemsSource)
            {
                // Every existing point is updated, not just new ones, so the whole line uses the
                // same display mode.
                pointWrapper.YIsAbsolute = chartAxis.IsLogarithmic;
            }
        }
    }
}
