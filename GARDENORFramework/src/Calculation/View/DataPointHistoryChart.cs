/*
 * A scatter chart of per-output data point history, together with the event arguments raised when
 * a plotted point is clicked. For each visible output, HandleNewDataAvailable creates a series
 * manager on first sight, whose series goes into the chart, plus a cursor manager for hover and
 * clicks, and keeps the two together in _OutputSeriesKVPs. It then clears the series if the result
 * collection changed, syncs and registers each visible output for extent calculation, and asks the
 * base class to recompute extents. A click is traced back to its output and matched against stored
 * history to report the chosen result to the calculation manager.
 */
using GARDENOR.Framework.Extensions;
using GARDENOR.Framework.Units;
using GARDENOR.Math;
using GARDENOR.Math.DataTypes;
using Infragistics.Controls.Charts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace GARDENOR.Framework.Calculation.View
{
    /// <summary>
    /// Carries the clicked point and its series; CursorManager_DataPointClicked uses the series to
    /// find which output was clicked.
    /// </summary>
    public class DataPointClickedEventArgs : EventArgs
    {
        public DataPointClickedEventArgs(DataPoint dataPoint, ScatterBase series)
        {
            this.DataPoint = dataPoint;
            this.Series = series;
        }

        public ScatterBase Series { get; private set; }
        public DataPoint DataPoint { get; private set; }
    }

    public class DataPointHistoryChart : ChartBucketBase
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Extents are reset first, so only the outputs registered below contribute. Hidden outputs
        /// keep their series and managers but are neither synced nor counted in extents.
        /// </summary>
        protected override void HandleNewDataAvailable(int newResultCollectionID, int currentResultCollectionID, bool allowObsoleteDataToPersist)
        {
            axisExtentsManager.ResetExtents();

            // Where is deferred, so the filter runs again for each of the two loops below and
            // reads IsVisible each time.
            IEnumerable<KeyValuePair<string, BucketOutputData>> visibleOutputKVPs = dataContext.OutputData.Where(bop => bop.Value.IsVisible);

            foreach (KeyValuePair<string, BucketOutputData> output in visibleOutputKVPs)
            {
                string outputName = output.Key;
                BucketOutputData outputData = output.Value;
                // First throws when BucketParameters has no output of this name, so every visible
                // output key needs matching parameters.
                OutputParameters outputParameters = dataContext.BucketParameters.Outputs.First(o => o.Name == outputName);
                // Managers are created once per output name and then reused; the series is added
                // to the chart only at creation.
                if (!_OutputSeriesKVPs.ContainsKey(outputName))
                {
                    DataPointHistorySeriesManager dataPointHistorySeriesManager = new DataPointHistorySeriesManager(outputParameters, dataContext.BucketParameters, axisExtentsManager);
                    chart.Series.Add(dataPointHistorySeriesManager.Series);

                    ScatterLineSeriesCursorManager scatterLineSeriesCursorManager =
                      new ScatterLineSeriesCursorManager(chart, dataPointHistorySeriesManager.Series, i => i.X, i => i.Y,
                        AxisTypeToSIUnitType(dataContext.BucketParameters.GetXAxis(outputParameters.XAxisRank).AxisType),
                        AxisTypeToSIUnitType(dataContext.BucketParameters.GetYAxis(outputParameters.YAxisRank).AxisType),
                        popup, popupSeriesTitle, popupDataPointCoordinates);

                    scatterLineSeriesCursorManager.DataPointClicked += this.CursorManager_DataPointClicked;

                    _OutputSeriesKVPs.Add(outputName, new Tuple<DataPointHistorySeriesManager, ScatterLineSeriesCursorManager>(dataPointHistorySeriesManager, scatterLineSeriesCursorManager));
                }
            }

            // A new collection ID clears every series, hidden ones included, before syncing, so
            // points from the old collection are not mixed with the new ones.
            if (newResultCollectionID != currentResultCollectionID)
            {
                foreach (var managers in _OutputSeriesKVPs.Values)
                {
                    managers.Item1.ClearSeries();
                }
            }
            // The indexer below relies on the first loop having created an entry for each output
            // it sees as visible.
            foreach (KeyValuePair<string, BucketOutputData> output in visibleOutputKVPs)
            {
                string outputName = output.Key;
                BucketOutputData outputData = output.Value;
                DataPointHistorySeriesManager dataPointHistorySeriesManager = _OutputSeriesKVPs[outputName].Item1;
                dataPointHistorySeriesManager.SyncSeries(outputData);
                this.axisExtentsManager.AddSeriesToExtentCalculations(
                    dataPointHistorySeriesManager.DataPointsHistory,
                    dataPointHistorySeriesManager.OutputParameters.XAxisRank,
                    dataPointHistorySeriesManager.OutputParameters.YAxisRank, outputName);
            }

            // Update extents.
            this.HandleAxisExtentsOrChartSizeChanged();
        }

        /// <summary>
        /// Finds the output whose series was clicked. For DataPointHistory buckets only, it
        /// searches that output's history for a point whose X and Y each pass EqualsApproximately
        /// with 0.00001 against the click, and reports the first match's key as the chosen result
        /// index.
        /// </summary>
        private void CursorManager_DataPointClicked(object sender, EventArgs ea)
        {
            try
            {
                DataPointClickedEventArgs dpcea = (DataPointClickedEventArgs)ea;
                string outputName = _OutputSeriesKVPs
                  .First(okvp => okvp.Value.Item1.Series == dpcea.Series)
                  .Key;

                if (dataContext.BucketParameters.BucketParametersType == BucketParametersType.DataPointHistory)
                {
                    IDictionary<int, object> dataHistory = dataContext.OutputData[outputName].DataHistory;
                    double acceptableVariance = 0.00001;
                    // Casting to a nullable pair makes FirstOrDefault return null when nothing
                    // matches, rather than a default pair whose key 0 would look like a real
                    // result index 0.
                    KeyValuePair<int, object>? resultIndexForPlotted =
                      dataHistory.Where(kvp =>
                        ((DataPoint)kvp.Value).X.EqualsApproximately(dpcea.DataPoint.X, acceptableVariance) &&
                        ((DataPoint)kvp.Value).Y.EqualsApproximately(dpcea.DataPoint.Y, acceptableVariance)
                      )
                      .Select(kvp => (KeyValuePair<int, object>?)kvp)
                      .FirstOrDefault();
                    if (resultIndexForPlotted != null)
                    {
                        int resultIndex = resultIndexForPlotted.Value.Key;
                        dataContext.CalculationManagerViewModel.OnUserSelectedAResult(resultIndex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures such as no series matching, or a history value that is not a DataPoint,
                // are logged here instead of being passed on to the caller that raised the event.
                logger.Error("An exception occurred while handling a DataPointClicked event for series.", ex);
            }
        }

        private Dictionary<string, Tuple<DataPointHistorySeriesManager, ScatterLineSeriesCursorManager>> _OutputSeriesKVPs = new Dictionary<string, Tuple<DataPointHistorySeriesManager, ScatterLineSeriesCursorManager>>();
        private Dictionary<string, ScatterLineSeriesCursorManager> _CursorManagers = new Dictionary<string, ScatterLineSeriesCursorManager>();

        /// <summary>
        /// Passes the scaling change to every series manager, including those of outputs that are
        /// currently hidden.
        /// </summary>
        protected override void HandlePlotXAxisLogarithmicallyChanged()
        {
            foreach (KeyValuePair<string, Tuple<DataPointHistorySeriesManager, ScatterLineSeriesCursorManager>> kvp in _OutputSeriesKVPs)
            {
                kvp.Value.Item1.HandlePlotXAxisLogarithmicallyChanged();
            }
        }
        protected override void HandlePlotYAxisLogarithmicallyChanged()
        {
            foreach (KeyValuePair<string, Tuple<DataPointHistorySeriesManager, ScatterLineSeriesCursorManager>> kvp in _OutputSeriesKVPs)
            {
                kvp.Value.Item1.HandlePlotYAxisLogarithmicallyChanged();
            }
        }
    }
}
