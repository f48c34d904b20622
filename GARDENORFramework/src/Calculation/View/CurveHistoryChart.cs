/*
 * Draws one line series per history event of curve or waveform outputs, keyed by indexed names
 * such as "Output[7]", where the bracketed number is the event number. New data for the collection
 * already shown adds series only for events not yet plotted. A different collection removes and
 * rebuilds every series. Series, cursor managers and axis-extent registrations share the same key,
 * so they are added and removed together. After each change, series are recoloured by ascending
 * event number and retitled from an optional "Custom Title Output". Clicking a point reports the
 * event to the calculation manager view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;
using GARDENOR.Framework;
using GARDENOR.Framework.Extensions;
using GARDENOR.Math.DataTypes;
using Infragistics.Controls.Charts;
using log4net;
using System.Text.RegularExpressions;
using GARDENOR.Framework.Units;
using GARDENOR.Math;

namespace GARDENOR.Framework.Calculation.View
{
    public class CurveHistoryChart : ChartBucketBase
    {
        /// <summary>
        /// Collects what belongs to one event number while queued outputs are grouped: the curve or
        /// waveform to draw, its output parameters and indexed name, and any custom title.
        /// </summary>
        private class HistoryNameColorTracker
        {
            public HistoryNameColorTracker(int eventNumber)
            {
                EventNumber = eventNumber;
            }

            public int EventNumber { get; private set; }
            public string DisplayName { get; set; }
            public IXmlSerializable CurveOrWaveform { get; set; }
            public OutputParameters CurveOrWaveformOutputParameters { get; set; }
            public string CurveOrWaveformIndexedOutputName { get; set; }

            public string GetFormattedDisplayName()
            {
                return GetFormattedDisplayNameStatic(DisplayName, EventNumber);
            }

            public static string GetFormattedDisplayNameStatic(string displayName, int eventNumber)
            {
                // Null, empty or whitespace names fall back to a numbered label; for example,
                // eventNumber 3 gives "Event #3".
                return string.IsNullOrWhiteSpace(displayName) ? "Event #" + eventNumber : displayName;
            }
        }

        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Maps each indexed name (output name plus "[eventNumber]") to its series on the chart.
        /// The same keys index _CursorManagers and the axis-extent registrations.
        /// </summary>
        private Dictionary<string, ScatterLineSeries> _OutputSeriesKVPs = new Dictionary<string, ScatterLineSeries>();
		private Dictionary<string, ScatterLineSeriesCursorManager> _CursorManagers = new Dictionary<string, ScatterLineSeriesCursorManager>();
        /// <summary>
        /// Splits off a trailing bracketed index: "Gain[12]" gives group 1 "Gain" and group 2 "12".
        /// Spaces inside the brackets are allowed, and because group 1 is greedy, only the last
        /// bracket pair counts.
        /// </summary>
        private static Regex Regex_StringIsIndexed = new Regex(@"(.+)\[\s*(\d+)\s*\]$", RegexOptions.IgnoreCase);
        /// <summary>
        /// The thick green series drawn for the first event when its output treats the first result
        /// as an initial value. Recolouring skips it.
        /// </summary>
        private ScatterLineSeries initialSeries;

        protected override void HandleNewDataAvailable(int newResultCollectionID, int currentResultCollectionID, bool allowObsoleteDataToPersist)
        {
            #region On series creation
            var newSeries = new List<KeyValuePair<string, Tuple<object, OutputParameters>>>();
            var updatedSeries = new List<KeyValuePair<string, Tuple<object, OutputParameters>>>();

            // Starts with every plotted name. Names shown to be still needed are taken out, and
            // whatever remains is deleted below.
            var previousSeriesNamesToDelete = new HashSet<string>(_OutputSeriesKVPs.Keys);
            // Hidden outputs contribute no entries, so on a new collection their old series are
            // simply deleted.
            var visibleOutputs = dataContext.OutputData.Where(bop => bop.Value.IsVisible);
            if (newResultCollectionID == currentResultCollectionID)
            {
                #region History for current collection of buckets

                foreach (var bodKVP in visibleOutputs)
                {
                    var outputName = bodKVP.Key;
                    var bod = bodKVP.Value;

                    // First throws if no output parameter has this name, so every visible output
                    // needs a matching entry in BucketParameters.Outputs.
                    var outputParameter = dataContext.BucketParameters.Outputs.First(o => o.Name == outputName);

                    foreach (var kvp in bod.DataHistory)
                    {
                        var indexedHistoryOutputName = outputName + "[" + kvp.Key + "]";
                        var valueAndOutputParams = new Tuple<object, OutputParameters>(kvp.Value, outputParameter);
                        var valuesKVP = new KeyValuePair<string, Tuple<object, OutputParameters>>(indexedHistoryOutputName, valueAndOutputParams);

                        newSeries.Add(valuesKVP);

                        // The match uses the event number alone: if any output already has a
                        // series for this event, the name is kept; otherwise the entry is queued.
                        // For example, with "Curve[1]" and "Curve[2]" plotted and history keys 1,
                        // 2 and 3, only the event-3 entries are queued.
                        if (_OutputSeriesKVPs.Keys.Any(k => k.EndsWith("[" + kvp.Key + "]")))
                        {
                            previousSeriesNamesToDelete.Remove(indexedHistoryOutputName);
                        }
                        else
                        {
                            updatedSeries.Add(valuesKVP);
                        }
                    }
                }
                #endregion
            }
            else
            {
                #region All history outputs for bucket config panel
                // Nothing is taken out of previousSeriesNamesToDelete here, so every old series is
                // removed and every visible history entry is queued for rebuilding.
                foreach (var bodKVP in visibleOutputs)
                {
                    var outputDataName = bodKVP.Key;
                    var bod = bodKVP.Value;

                    var outputParameter = dataContext.BucketParameters.Outputs.First(o => o.Name == outputDataName);

                    foreach (var kvp in bod.DataHistory)
                    {
                        var eventName = outputDataName + "[" + kvp.Key + "]";
                        var valueAndOutputParams = new Tuple<object, OutputParameters>(kvp.Value, outputParameter);
                        var valuesKVP = new KeyValuePair<string, Tuple<object, OutputParameters>>(eventName, valueAndOutputParams);

                        newSeries.Add(valuesKVP);
                        updatedSeries.Add(valuesKVP);
                    }
                }
                #endregion
            }

            // With nothing queued and nothing to delete, series and colours are left as they are,
            // and only the title update below runs.
            if (updatedSeries.Count > 0 || previousSeriesNamesToDelete.Count > 0)
            {
                foreach (var seriesNameToDelete in previousSeriesNamesToDelete)
                {
                    chart.Series.Remove(_OutputSeriesKVPs[seriesNameToDelete]);
                    _OutputSeriesKVPs.Remove(seriesNameToDelete);

					// Detaching the click handler before dropping the manager removes the
					// manager's reference to this control.
					if (_CursorManagers.ContainsKey(seriesNameToDelete))
					{
						_CursorManagers[seriesNameToDelete].DataPointClicked -= CursorManager_DataPointClicked;
						_CursorManagers.Remove(seriesNameToDelete);
					}
                }

                // Extent registrations use the same indexed names, so deleted series stop
                // affecting the axis ranges.
                axisExtentsManager.RemoveSeriesesFromExtentCalculations(previousSeriesNamesToDelete);

                var eventNumberToHistoryNameColorTracker = new Dictionary<int, HistoryNameColorTracker>();

                foreach (var outputKVP in updatedSeries)
                {
                    var outputName = outputKVP.Key;

                    var indexMatch = Regex_StringIsIndexed.Match(outputName);
                    // Both branches build queued names ending in "[n]", so group 2 holds the event
                    // number.
                    var eventNumber = indexMatch.Groups[2].Value.IntegerParseInvariantCulture();

                    if(!eventNumberToHistoryNameColorTracker.ContainsKey(eventNumber))
                            eventNumberToHistoryNameColorTracker[eventNumber] = new HistoryNameColorTracker(eventNumber);

                    var outputParameters = outputKVP.Value.Item2;
                    // Output types are compared as assembly-qualified name strings. If several
                    // queued outputs of one event are curves or waveforms, the last one wins.
                    if (outputParameters.OutputType == typeof(Curve).AssemblyQualifiedName ||
                        outputParameters.OutputType == typeof(Waveform).AssemblyQualifiedName)
                    {
                        eventNumberToHistoryNameColorTracker[eventNumber].CurveOrWaveform = outputKVP.Value.Item1 as IXmlSerializable;
                        eventNumberToHistoryNameColorTracker[eventNumber].CurveOrWaveformOutputParameters = outputParameters;
                        eventNumberToHistoryNameColorTracker[eventNumber].CurveOrWaveformIndexedOutputName = outputKVP.Key;
                    }
                    else if(outputParameters.Name == "Custom Title Output")
                    {
                        // You can have multiple custom title outputs, but we'll only take the last one.
                        eventNumberToHistoryNameColorTracker[eventNumber].DisplayName = outputKVP.Value.Item1 as string;
                    }
                }

                foreach (var nameAndColorKVP in eventNumberToHistoryNameColorTracker)
                {
                    // An event with only a title output (its curve output hidden) has nothing to
                    // plot.
                    if (nameAndColorKVP.Value.CurveOrWaveformOutputParameters == null)
                        continue;

                    var outputName = nameAndColorKVP.Value.CurveOrWaveformIndexedOutputName; 
                    var eventNumber = nameAndColorKVP.Key;
                    var curveOrWaveForm = nameAndColorKVP.Value.CurveOrWaveform;
                    var outputParameters = nameAndColorKVP.Value.CurveOrWaveformOutputParameters;

                    // True only for the first series added to an empty chart. _OutputSeriesKVPs
                    // grows as this loop adds series, so later events in the same pass get normal
                    // series.
                    bool isFirstHistoryEvent = outputParameters.IsFirstResultAnInitialValue && _OutputSeriesKVPs.Count == 0;

                    var outputSeries = new ScatterLineSeries();
                    if (isFirstHistoryEvent)
                    {
                        initialSeries = outputSeries;
                        initialSeries.Brush = new SolidColorBrush(Color.FromArgb(255, 0, 255, 0));
                        outputSeries.Thickness = 8.0;
                    }
                    else
                    {
                        outputSeries.Thickness = 2.0;
                    }
                    
                    // The marker setting is applied when a series is created; series that already
                    // exist are not changed here.
                    outputSeries.MarkerType = dataContext.BucketParameters.ShowDataPointMarkers ? MarkerType.Circle : MarkerType.None;
                    outputSeries.XMemberPath = "DisplayX";
                    outputSeries.YMemberPath = "DisplayY";
                    var formattedDisplayName = nameAndColorKVP.Value.GetFormattedDisplayName();
                    outputSeries.Title = formattedDisplayName;
                    outputSeries.ToolTip = formattedDisplayName;

                    var outputScatterCursorManager = new ScatterLineSeriesCursorManager(chart,
                        outputSeries,
                        i => i.X,
                        i => i.Y,
                        AxisTypeToSIUnitType(dataContext.BucketParameters.GetXAxis(outputParameters.XAxisRank).AxisType),
                        AxisTypeToSIUnitType(dataContext.BucketParameters.GetYAxis(outputParameters.YAxisRank).AxisType),
                        popup,
                        popupSeriesTitle,
                        popupDataPointCoordinates);
					outputScatterCursorManager.DataPointClicked += CursorManager_DataPointClicked;

					// This Add and the one into _OutputSeriesKVPs throw on a duplicate key. Queued
					// names cannot collide with kept ones, because the same-collection branch
					// queues only events with no series and the other branch deletes every old
					// series first.
					_CursorManagers.Add(outputName, outputScatterCursorManager);

                    outputSeries.XAxis = axisExtentsManager.GetCorrespondingXAxis(outputParameters.XAxisRank);
                    outputSeries.YAxis = axisExtentsManager.GetCorrespondingYAxis(outputParameters.YAxisRank);

                    List<DataPointWithAbsOption> newSeriesValues = new List<DataPointWithAbsOption>();
                    // On a logarithmic axis, values are plotted as absolute values, since a log
                    // axis cannot place zero or negative values; the scale is read from the
                    // bucket, as the log-change handlers do.
                    bool xIsAbsolute = dataContext.BucketParameters.GetXAxis(outputParameters.XAxisRank).IsLogarithmic;
                    bool yIsAbsolute = dataContext.BucketParameters.GetYAxis(outputParameters.YAxisRank).IsLogarithmic;
                    // A value that is neither type, including a null from the cast above, leaves
                    // an empty point list, so the series has no points.
                    if (curveOrWaveForm is GARDENOR.Math.DataTypes.Curve)
                    {
                        newSeriesValues = ((Curve)curveOrWaveForm).DataPoints.Select(dp => new DataPointWithAbsOption(dp.Item1, dp.Item2, XIsAbsolute: xIsAbsolute, YIsAbsolute: yIsAbsolute)).ToList();
                    }
                    else if (curveOrWaveForm is GARDENOR.Math.DataTypes.Waveform)
                    {
                        newSeriesValues = ((Waveform)curveOrWaveForm).DataPoints.Select(dp => new DataPointWithAbsOption(dp.Item1, dp.Item2, XIsAbsolute: xIsAbsolute, YIsAbsolute: yIsAbsolute)).ToList();
                        
                    }
                    outputSeries.ItemsSource = newSeriesValues;
                    // Registered under the same indexed name that the removal above uses.
                    axisExtentsManager.AddSeriesToExtentCalculations(newSeriesValues, outputParameters.XAxisRank, outputParameters.YAxisRank, outputName);

                    chart.Series.Add(outputSeries);

                    _OutputSeriesKVPs.Add(outputName, outputSeries);
                }

                // Runs once, after every new series has been registered with the extent manager.
                HandleAxisExtentsOrChartSizeChanged();

                // Built from all series, both kept and new, so colours are spread over the whole
                // set and follow event order after sorting. For example, with events 4, 7 and 9
                // and event 4 as initialSeries, 4 stays green, 7 gets order 2 of 3 and 9 gets
                // order 3 of 3.
                Dictionary<int, ScatterLineSeries> outputSeriesDict = new Dictionary<int, ScatterLineSeries>();
                foreach (var kvp in _OutputSeriesKVPs)
                {
                    var indexMatch = Regex_StringIsIndexed.Match(kvp.Key);
                    int eventNumber = indexMatch.Groups[2].Value.IntegerParseInvariantCulture();

                    outputSeriesDict[eventNumber] = kvp.Value;
                }

                // orderNumber also advances past initialSeries, so the other series keep the
                // colour slot of their position.
                var orderNumber = 1;
                var sortedKVPs = outputSeriesDict.OrderBy(kvp => kvp.Key).ToList();
                foreach (KeyValuePair<int, ScatterLineSeries> kvp in sortedKVPs)
                {
                    if(kvp.Value != initialSeries)
                    {
                        kvp.Value.Brush = OutputDisplayExtensions.RetrieveSeriesBrushBasedOnOrder(orderNumber, outputSeriesDict.Count);
                        // Markers take the line colour only when they are shown.
                        if (kvp.Value.MarkerType != MarkerType.None)
                            kvp.Value.MarkerBrush = kvp.Value.Brush;
                    }
                    orderNumber++;
                }
            }
            #endregion

            #region Handle the dynamic custom title
            BucketOutputData titleData = null;
            // The title lookup uses all outputs, not only visible ones, and runs on every new-data
            // event, so titles refresh even when no series changed. Each series takes the title
            // stored for its event number, or the numbered fallback when that title is empty.
            dataContext.OutputData.TryGetValue("Custom Title Output", out titleData);
            if (titleData != null)
            {
                foreach (var kvp in _OutputSeriesKVPs)
                {
                    var indexMatch = Regex_StringIsIndexed.Match(kvp.Key);
                    int eventNumber = indexMatch.Groups[2].Value.IntegerParseInvariantCulture();
                    var displayName = HistoryNameColorTracker.GetFormattedDisplayNameStatic((string)titleData.DataHistory[eventNumber], eventNumber);
                    kvp.Value.Title = displayName;
                    kvp.Value.ToolTip = displayName;
                }                
            }
            #endregion
        }

        /// <summary>
        /// Finds the clicked series' indexed name by reference. Only for waveform- or curve-history
        /// buckets does it parse that name with CalculationManager.ParseCacheKey and pass the
        /// second part to OnUserSelectedAResult. Any exception, such as a series missing from
        /// _OutputSeriesKVPs, is logged and not rethrown.
        /// </summary>
        private void CursorManager_DataPointClicked(object sender, EventArgs ea)
        {
            try
            {
                var dpcea = (DataPointClickedEventArgs)ea;
                var outputName = _OutputSeriesKVPs.First(okvp => object.ReferenceEquals(okvp.Value, dpcea.Series)).Key;
                if (dataContext.BucketParameters.BucketParametersType == BucketParametersType.WaveformHistory ||
                    dataContext.BucketParameters.BucketParametersType == BucketParametersType.CurveHistory)
                {
                    var historyInfo = GARDENOR.Framework.Calculation.CalculationManager.ParseCacheKey(outputName);
                    dataContext.CalculationManagerViewModel.OnUserSelectedAResult(historyInfo.Item2);
                }
            }
            catch (Exception ex)
            {
                logger.Error("An exception occurred while handling a DataPointClicked event for series.", ex);
            }
        }

        /// <summary>
        /// Group 1 of each indexed name is the output name, which is used to find the X axis at its
        /// rank. The XIsAbsolute flag is then set in place on every point of the list assigned in
        /// HandleNewDataAvailable, which is why ItemsSource can be cast back to that list type.
        /// </summary>
        protected override void HandlePlotXAxisLogarithmicallyChanged()
        {
            foreach (var kvp in _OutputSeriesKVPs)
            {
                var indexMatch = Regex_StringIsIndexed.Match(kvp.Key);
                string seriesName = indexMatch.Groups[1].Value;
                var outputParameters = dataContext.BucketParameters.Outputs.First(o => o.Name == seriesName);
                var chartAxis = dataContext.BucketParameters.GetXAxis(outputParameters.XAxisRank);

                var values = (List<DataPointWithAbsOption>)kvp.Value.ItemsSource;
                foreach (var dp in values)
                {
                    dp.XIsAbsolute = chartAxis.IsLogarithmic;
                }
            }
        }

        /// <summary>
        /// Works like the X handler, but uses the Y axis at each output's rank and sets the
        /// YIsAbsolute flag.
        /// </summary>
        protected override void HandlePlotYAxisLogarithmicallyChanged()
        {
            foreach (var kvp in _OutputSeriesKVPs)
            {
                var indexMatch = Regex_StringIsIndexed.Match(kvp.Key);
                string seriesName = indexMatch.Groups[1].Value;
                var outputParameters = dataContext.BucketParameters.Outputs.First(o => o.Name == seriesName);
                var chartAxis = dataContext.BucketParameters.GetYAxis(outputParameters.YAxisRank);

                var values = (List<DataPointWithAbsOption>)kvp.Value.ItemsSource;
                foreach (var dp in values)
                {
                    dp.YIsAbsolute = chartAxis.IsLogarithmic;
                }
            }
        }
    }
}
