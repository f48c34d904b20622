using GARDENOR.Math.DataTypes;
using Infragistics.Controls.Charts;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
namespace GARDENOR.Framework.Calculation.View
{
    public class CurveChart : ChartBucketBase
    {
        //We maintain our own dictionary of ScatterLineSeries objects that we've created in this control so that we don't have to traverse the chart.Series
        //collection to know which series we've already created.
        private Dictionary<string, ScatterLineSeries> _OutputSeriesKVPs = new Dictionary<string, ScatterLineSeries>();

        private Dictionary<string, ScatterLineSeriesCursorManager> _CursorManagers = new Dictionary<string, ScatterLineSeriesCursorManager>();

        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        protected override void HandleNewDataAvailable(int newResultCollectionID, int currentResultCollectionID, bool allowObsoleteDataToPersist)
        {
            // create series for annotations
            Dictionary<string, Dictionary<Guid, BucketOutputData>> annotationData = new Dictionary<string, Dictionary<Guid, BucketOutputData>>();
            foreach (var kvp in dataContext.AnnotationData)
            {
                // An annotation key is included only if at least one of its entries is visible.
                // This means annotationData never holds an empty inner dictionary.
                if (kvp.Value.Values.Any(bop => bop.IsVisible))
                {
                    annotationData.Add(kvp.Key, new Dictionary<Guid, BucketOutputData>());
                    foreach(var item in kvp.Value)
                    {
                        if (item.Value.IsVisible)
                        {
                            annotationData[kvp.Key].Add(item.Key, item.Value);
                        }
                    }
                }
            }


            var visibleOutputDataKVPs = dataContext.OutputData.Where(bop => bop.Value.IsVisible).ToList();


            // With persistence allowed and nothing visible, the method returns before the extents
            // are reset, so the chart keeps what it shows.
            if (allowObsoleteDataToPersist && !annotationData.Any() && !visibleOutputDataKVPs.Any())
            {
                //We won't wipe out anything just yet as it is possible that the job is still running, and we haven't committed the data to the main
                //cache yet.
                return;
            }


            //SolutionID won't always need to match the job, because the job might not log anything for a particular solution.  In such instances
            //the job might think the job is done even though it isn't. For this reason, we can't try and force a wipe of the data in instances when
            //the SolutionIDs don't match.  When a new job comes in, the old data is still relevant until we are sure of how job is done.


            var outputSeriesKVPSToRemove = new HashSet<string>(_OutputSeriesKVPs.Keys);

            // The extents are cleared before any series is added again, so an output that is
            // hidden or removed no longer affects the axis ranges.
            axisExtentsManager.ResetExtents();
            annotationManager.HandleNewDataAvailable(annotationData);

            foreach (var visibleOutputDataKVP in visibleOutputDataKVPs)
            {
                var outputName = visibleOutputDataKVP.Key;
                var seriesLabel = visibleOutputDataKVP.Value.DisplayName;
                object latestData = visibleOutputDataKVP.Value.GetLatestData();
                // First throws if no output parameter has this name, so every visible output must
                // have a matching entry in Outputs.
                var output = dataContext.BucketParameters.Outputs.First(o => o.Name == outputName);
                // A series leaves the removal set only when it already exists and the output has
                // data now, so an existing series whose latest data is null is still removed below
                // when obsolete data may not persist.
                if (_OutputSeriesKVPs.ContainsKey(outputName) && latestData != null)
                {
                    //If we've created an output for an output before that we don't want to remove, and we actually have data...
                    outputSeriesKVPSToRemove.Remove(outputName);
                }

                if (latestData is double)
                {
                    // A plain double is rejected outright rather than drawn.
                    throw new InvalidProgramException("Using double values from output on a Curve chart is no longer supported.  Use VerticalLineAnnotation instead.");

                }
                else
                {
                    List<DataPointWithAbsOption> dataPointCollection = new List<DataPointWithAbsOption>();

                    if (dataContext.BucketParameters.BucketParametersType == BucketParametersType.Curve)
                    {
                        if (latestData != null)
                        {
                            //This process can be relatively expensive for wave form protocols.  It would be nice to not have to do it because
                            //we know the output hasn't changed, however we run this when the time slider changes or something and the output data often
                            //doesn't change because its of an old result collection
                            bool xIsAbsolute = dataContext.BucketParameters.GetXAxis(output.XAxisRank).IsLogarithmic;
                            bool yIsAbsolute = dataContext.BucketParameters.GetYAxis(output.YAxisRank).IsLogarithmic;
                            // On a logarithmic axis the points are given absolute values, because
                            // a log axis cannot show signed values; the scale is read from the
                            // bucket, as the log-change handlers do.
                            dataPointCollection = ((Curve)latestData).DataPoints
                                .Select(dp => new DataPointWithAbsOption(dp.Item1, dp.Item2, xIsAbsolute, yIsAbsolute))
                                .ToList();
                        }
                    }
                    else if (dataContext.BucketParameters.BucketParametersType == BucketParametersType.Waveform)
                    {
                        if (latestData != null)
                        {
                            // Waveform points follow the axis scale as curve points do.
                            bool xIsAbsolute = dataContext.BucketParameters.GetXAxis(output.XAxisRank).IsLogarithmic;
                            bool yIsAbsolute = dataContext.BucketParameters.GetYAxis(output.YAxisRank).IsLogarithmic;
                            dataPointCollection = ((Waveform)latestData).DataPoints
                                .Select(dp => new DataPointWithAbsOption(dp.Item1, dp.Item2, xIsAbsolute, yIsAbsolute))
                                .ToList();
                        }
                    }
                    else
                    {
                        // Only Curve and Waveform data can be drawn here. Any other parameter type
                        // stops the update.
                        throw new InvalidOperationException();
                    }

                    // An output with no latest data gives an empty series, which the extents
                    // ignore.
                    axisExtentsManager.AddSeriesToExtentCalculations(dataPointCollection, output.XAxisRank, output.YAxisRank, outputName);

                    ScatterLineSeries scatterLineSeriesForOutput;

                    if (!_OutputSeriesKVPs.TryGetValue(outputName, out scatterLineSeriesForOutput))
                    {
                        scatterLineSeriesForOutput = new ScatterLineSeries
                        {
                            Thickness = 2,
                        };

                        if (dataContext.BucketParameters.BucketParametersType == BucketParametersType.Waveform)
                        {
                            scatterLineSeriesForOutput.MarkerType = MarkerType.None;
                        }
                        else
                        {
                            scatterLineSeriesForOutput.MarkerType = MarkerType.Circle;
                        }

                        scatterLineSeriesForOutput.XMemberPath = "DisplayX";
                        scatterLineSeriesForOutput.YMemberPath = "DisplayY";

                        // The cursor manager is created only together with a new series, so
                        // _CursorManagers and _OutputSeriesKVPs share the same keys.
                        ScatterLineSeriesCursorManager slsCursorManager = new ScatterLineSeriesCursorManager(
                            chart,
                            scatterLineSeriesForOutput,
                            (DataPoint i) => i.X,
                            (DataPoint i) => i.Y,
                            AxisTypeToSIUnitType(dataContext.BucketParameters.GetXAxis(output.XAxisRank).AxisType),
                            AxisTypeToSIUnitType(dataContext.BucketParameters.GetYAxis(output.YAxisRank).AxisType),
                            popup,
                            popupSeriesTitle,
                            popupDataPointCoordinates
                        );

                        slsCursorManager.DataPointClicked += CursorManager_DataPointClicked;

                        _CursorManagers.Add(outputName, slsCursorManager);
                    }

                    scatterLineSeriesForOutput.XAxis = axisExtentsManager.GetCorrespondingXAxis(output.XAxisRank);
                    scatterLineSeriesForOutput.YAxis = axisExtentsManager.GetCorrespondingYAxis(output.YAxisRank);
                    scatterLineSeriesForOutput.Title = seriesLabel;
                    scatterLineSeriesForOutput.Brush = output.RetrieveSeriesBrushBasedOnOrderAndRank(dataContext.BucketParameters.Outputs);

                    //If the above line wasn't a marker, we don't want to set the marker brush.  If seriesForOutput.MarkerType == MarkerType.None and we
                    //don't check, we will always hit this code on subsequent executions.
                    if (scatterLineSeriesForOutput.MarkerType != MarkerType.None)
                    {
                        scatterLineSeriesForOutput.MarkerBrush = scatterLineSeriesForOutput.Brush;
                    }

                    scatterLineSeriesForOutput.ItemsSource = dataPointCollection;

                    // The series is added to the chart and the dictionary only after its axes,
                    // brush and ItemsSource are set. Existing series are only updated in place, so
                    // each series is in chart.Series once.
                    if (!_OutputSeriesKVPs.ContainsKey(outputName))
                    {
                        chart.Series.Add(scatterLineSeriesForOutput);
                        _OutputSeriesKVPs.Add(outputName, scatterLineSeriesForOutput);
                    }
                }
            }

            // Series are removed only when obsolete data may not persist. Otherwise series for
            // outputs that are hidden or have no data stay on the chart.
            if (!allowObsoleteDataToPersist)
            {
                //If we wipe out obsolete data, this is a where we do it...
                foreach (var outputToRemove in outputSeriesKVPSToRemove)
                {
                    //The ScatterLineSeries objects we've created for this chart don't automatically get removed from the Series collection if the source data
                    //gets removed.
                    chart.Series.Remove(_OutputSeriesKVPs[outputToRemove]);
                    _OutputSeriesKVPs.Remove(outputToRemove);

                    if (_CursorManagers.ContainsKey(outputToRemove))
                    {
                        // Unsubscribing here means a removed series can no longer raise clicks
                        // into this control.
                        _CursorManagers[outputToRemove].DataPointClicked -= CursorManager_DataPointClicked;
                        _CursorManagers.Remove(outputToRemove);
                    }
                }
            }

            // The axes are redrawn once, after every series has fed its extents.
            HandleAxisExtentsOrChartSizeChanged();
        }

        /// <summary>
        /// Allows the cursor managers access to an event that allows them to inform the CalcManager when a data point from
        /// an output series was selected by the person using the application
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        private void CursorManager_DataPointClicked(object sender, EventArgs ea)
        {
            try
            {
                // If the cast fails, the catch below only logs it.
                DataPointClickedEventArgs dpcea = (DataPointClickedEventArgs)ea;

                // The output is found by matching the series instance, so the clicked series must
                // still be in _OutputSeriesKVPs.
                string outputName = _OutputSeriesKVPs.First(okvp => okvp.Value == dpcea.Series).Key;

                if (dataContext.BucketParameters.BucketParametersType == BucketParametersType.DataPointHistory)
                {
                    IDictionary<int, object> dataHistory = dataContext.OutputData[outputName].DataHistory;

                    // Points are matched by exact double equality on X and Y. If several history
                    // entries share a point, the first one's key is used.
                    if (dataHistory.Any(kvp => ((DataPoint)kvp.Value).X == dpcea.DataPoint.X && ((DataPoint)kvp.Value).Y == dpcea.DataPoint.Y))
                    {
                        int solutionSetId = dataHistory.First(kvp => ((DataPoint)kvp.Value).X == dpcea.DataPoint.X && ((DataPoint)kvp.Value).Y == dpcea.DataPoint.Y).Key;

                        dataContext.CalculationManagerViewModel.OnUserSelectedAResult(solutionSetId);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failed click does not escape the
                // event handler.
                logger.Error("An exception occurred while handling a DataPointClicked event for series.", ex);
            }
        }

        /// <summary>
        /// The flags are changed in place on the list already bound to each series, so the points
        /// are not rebuilt. A series without an ItemsSource is skipped.
        /// </summary>
        protected override void HandlePlotXAxisLogarithmicallyChanged()
        {
            foreach (KeyValuePair<string, ScatterLineSeries> kvp in _OutputSeriesKVPs)
            {
                OutputParameters output = dataContext.BucketParameters.Outputs.First(o => o.Name == kvp.Key);
                ChartAxis callingAxis = dataContext.BucketParameters.GetXAxis(output.XAxisRank);
                List<DataPointWithAbsOption> theCollection = (List<DataPointWithAbsOption>)kvp.Value.ItemsSource;
                if (theCollection == null)
                {
                    continue;
                }
                foreach (DataPointWithAbsOption dp in theCollection)
                {
                    dp.XIsAbsolute = callingAxis.IsLogarithmic;
                }
            }
        }

        /// <summary>
        /// This mirrors the X handler. Y values become absolute when the matching Y axis is
        /// logarithmic.
        /// </summary>
        protected override void HandlePlotYAxisLogarithmicallyChanged()
        {
            foreach (KeyValuePair<string, ScatterLineSeries> kvp in _OutputSeriesKVPs)
            {
                OutputParameters output = dataContext.BucketParameters.Outputs.First(o => o.Name == kvp.Key);
                ChartAxis callingAxis = dataContext.BucketParameters.GetYAxis(output.YAxisRank);
                List<DataPointWithAbsOption> theCollection = (List<DataPointWithAbsOption>)kvp.Value.ItemsSource;
                if (theCollection == null)
                {
                    continue;
                }
                foreach (DataPointWithAbsOption dp in theCollection)
                {
                    dp.YIsAbsolute = callingAxis.IsLogarithmic;
                }
            }
        }

    }
}
