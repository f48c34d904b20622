/*
 * Collects one bucket's calculation results per output and per event number, and exports them to
 * an Excel workbook or a PNG image. Results arrive through AddData and AddAnnotation.
 * OnNewDataAvailable then records the event context and raises NewDataAvailable. ClearData empties
 * every store and raises DataCleared. The Excel export writes an embedded chart template to disk
 * and fills it through Excel interop, using two data columns and one chart series per data set.
 * The image export renders the linked XamDock into a bitmap, and can resize the dock for a moment
 * to match a requested size.
 */
using Infragistics.Controls;
using log4net;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GARDENOR.Framework.Calculation.View;
using GARDENOR.Framework.Extensions;
using GARDENOR.Framework.Properties;
using GARDENOR.Math.DataTypes;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media.Effects;
using log4net.Repository.Hierarchy;

namespace GARDENOR.Framework.Calculation
{
    public class BucketViewModel : INotifyPropertyChangedBase
    {
        /// <summary>
        /// Logger named after the declaring type; only the Excel export's catch block writes to it.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        public CalculationManagerViewModel CalculationManagerViewModel
        {
            get;
            private set;
        }

        public Bucket Bucket
        {
            get;
            private set;
        }

        public BucketParameters BucketParameters
        {
            get;
            private set;
        }

        public bool AllowObsoleteDataToPersist
        {
            get;
            private set;
        }

        /// <summary>
        /// EventNumber, ResultCollectionID and AllowObsoleteDataToPersist are written only by
        /// OnNewDataAvailable, so they describe the latest announced result.
        /// </summary>
        public int EventNumber
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds every event number passed to AddData. Repeats collapse because it is a set,
        /// annotations never add to it, and ClearData empties it.
        /// </summary>
        private HashSet<int> existingEventNumbers = new HashSet<int>();
        public HashSet<int> ExistingEventNumbers
        {
            get { return existingEventNumbers; }
        }

        /// <summary>
        /// IsSelected and IsVisible store through the base SetValue helper with the property name,
        /// so bindings see each change.
        /// </summary>
        private bool isSelected = false;
        public bool IsSelected
        {
            get { return isSelected; }
            set { SetValue(ref isSelected, value, nameof(IsSelected)); }
        }

        private bool isVisible = true;
        public bool IsVisible
        {
            get { return isVisible; }
            set { SetValue(ref isVisible, value, nameof(IsVisible)); }
        }



        public int ResultCollectionID
        {
            get;
            private set;
        }

        /// <summary>
        /// Cap on chart series in an exported workbook. Data columns past the cap are still written
        /// to the sheet, but no series is added for them.
        /// </summary>
        private const int maxNumberOfSeriesToExportToExcel = 250;

        /// <summary>
        /// Bucket parameters are generated once here. Every later visibility lookup in AddData,
        /// AddAnnotation and the Excel export reads this instance.
        /// </summary>
        public BucketViewModel(Bucket bucket, CalculationManagerViewModel calculationManagerViewModel)
        {
            this.Bucket = bucket;
            this.BucketParameters = this.Bucket.GenerateBucketParameters();
            this.CalculationManagerViewModel = calculationManagerViewModel;
        }

        /// <summary>
        /// Keyed by output name. Each BucketOutputData keeps that output's values in its
        /// DataHistory, keyed by event number.
        /// </summary>
        private Dictionary<string, BucketOutputData> outputData = new Dictionary<string, BucketOutputData>();
        public Dictionary<string, BucketOutputData> OutputData { get { return outputData; } }

        /// <summary>
        /// Passes grid edits to the bucket unchanged.
        /// </summary>
        public void HandleDataGridCellChanged(int rowIndex, string columnName, string text)
        {
            Bucket.HandleDataGridCellChanged(rowIndex, columnName, text);
        }

        /// <summary>
        /// Keyed by output name and then by annotation identifier, so several annotations can share
        /// one output name.
        /// </summary>
        private Dictionary<string, Dictionary<Guid, BucketOutputData>> annotationData = new Dictionary<string, Dictionary<Guid, BucketOutputData>>();
        public Dictionary<string, Dictionary<Guid, BucketOutputData>> AnnotationData { get { return annotationData; } }

        /// <summary>
        /// True for the four history parameter types. Callers use it to leave the event number out
        /// of export file names, and it is passed to BucketOutputData.AddData.
        /// </summary>
        public bool IsHistoryBucket()
        {
            if (this.BucketParameters.BucketParametersType == BucketParametersType.CurveHistory ||
                this.BucketParameters.BucketParametersType == BucketParametersType.DataPointHistory ||
                this.BucketParameters.BucketParametersType == BucketParametersType.ValueHistory ||
                this.BucketParameters.BucketParametersType == BucketParametersType.WaveformHistory)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The first call for a name creates the entry and copies that output's IsVisible from the
        /// parameters. Later calls reuse the entry without re-reading visibility. First throws
        /// InvalidOperationException if no output in BucketParameters has that name.
        /// </summary>
        public void AddData(string outputName, string outputDisplayName, int eventNumber, object data)
        {
            if (outputData.ContainsKey(outputName) == false)
            {
                outputData[outputName] = new BucketOutputData(outputName, outputDisplayName);
                outputData[outputName].IsVisible = this.BucketParameters.Outputs.First(o => o.Name == outputName).IsVisible;
            }
            outputData[outputName].AddData(eventNumber, data, IsHistoryBucket());
            existingEventNumbers.Add(eventNumber);
        }

        /// <summary>
        /// Same pattern as AddData, but the parameter match needs both name and identifier, and
        /// event numbers are not recorded in ExistingEventNumbers.
        /// </summary>
        public void AddAnnotation(string outputName, string outputDisplayName, Guid uniqueIdentifier, int eventNumber, object data)
        {
            if (annotationData.ContainsKey(outputName) == false)
            {
                annotationData[outputName] = new Dictionary<Guid, BucketOutputData>();
            }
            if (annotationData[outputName].ContainsKey(uniqueIdentifier) == false)
            {
                annotationData[outputName][uniqueIdentifier] = new BucketOutputData(outputName, outputDisplayName);
                annotationData[outputName][uniqueIdentifier].IsVisible = this.BucketParameters.Annotations.First(a => a.Name == outputName && a.UniqueIdentifier == uniqueIdentifier).IsVisible;
            }
            annotationData[outputName][uniqueIdentifier].AddData(eventNumber, data, IsHistoryBucket());
        }

        /// <summary>
        /// The stores are emptied before DataCleared is raised, so handlers already see an empty
        /// view model.
        /// </summary>
        public void ClearData()
        {
            outputData.Clear();
            annotationData.Clear();
            existingEventNumbers.Clear();
            OnDataCleared();
        }

        public event EventHandler NewDataAvailable;
        /// <summary>
        /// The properties are set before the event fires, so handlers can read the new event
        /// number, collection ID and persistence flag from the sender.
        /// </summary>
        public void OnNewDataAvailable(int eventNumber, int resultCollectionID, bool allowObsoleteDataToPersist)
        {
            this.AllowObsoleteDataToPersist = allowObsoleteDataToPersist;
            this.EventNumber = eventNumber;
            this.ResultCollectionID = resultCollectionID;

            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot leave a null delegate.
            var handler = NewDataAvailable;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        public event EventHandler DataCleared;
        public void OnDataCleared()
        {
            var handler = DataCleared;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        private DelegateCommand saveAsExcelCommand;
        public DelegateCommand SaveAsExcelCommand
        {
            get
            {
                if (saveAsExcelCommand == null)
                {
                    saveAsExcelCommand = new DelegateCommand(() =>
                    {
                        var saveFileDialog = new SaveFileDialog { DefaultExt = "xlsx", Filter = "Excel Workbook (*.xlsx)|*.xlsx" };
                        if (this.IsHistoryBucket())
                        {
                            saveFileDialog.FileName = this.BucketParameters.Name + ".xlsx";
                        }
                        else
                        {
                            // A non-history bucket file is named after the manager's current event
                            // number, for example "Output (#12).xlsx". Reading Value on a null
                            // nullable throws InvalidOperationException.
                            saveFileDialog.FileName = this.BucketParameters.Name + " (#" + this.CalculationManagerViewModel.EventNumber.Value + ").xlsx";
                        }
                        if (saveFileDialog.ShowDialog().Value && saveFileDialog.FileName.Equals(string.Empty) == false)
                        {
                            // Collapses a doubled extension, for example "Bucket.xlsx.xlsx"
                            // becomes "Bucket.xlsx".
                            var fullPathName = saveFileDialog.FileName.Replace(".xlsx.xlsx", ".xlsx");
                            ExportToExcelCurvesOrWaveforms(fullPathName, this.OutputData, this.BucketParameters);
                        }
                    });
                }
                return saveAsExcelCommand;
            }
        }

        private static void ExportToPNG(string fullPathName, IDictionary<string, BucketOutputData> outputData, BucketParameters bucketParameters)
        {
            // Only waveform and curve types, plain or history, pass this check. Any other type
            // throws NotImplementedException.
            if (bucketParameters.BucketParametersType != BucketParametersType.Waveform && 
                bucketParameters.BucketParametersType != BucketParametersType.WaveformHistory &&
                bucketParameters.BucketParametersType != BucketParametersType.Curve &&
                bucketParameters.BucketParametersType != BucketParametersType.CurveHistory)
            {
                throw new NotImplementedException("Exporting the Bucket type " + bucketParameters.BucketParametersType + " to PNG has not been implemented yet.");
            }

            var bucketView = new BucketView();
        }

        /// <summary>
        /// Fills an Excel chart template with the visible outputs. Any exception is logged and
        /// shown in a message box instead of being rethrown, and the finally block always tries to
        /// quit Excel, even when app is still null.
        /// </summary>
        private static void ExportToExcelCurvesOrWaveforms(string fullPathName, IDictionary<string, BucketOutputData> outputData, BucketParameters bucketParameters)
        {
            // Picks the template, the chart sheet name and the y-axis title handling.
            var isWaveform = bucketParameters.BucketParametersType == BucketParametersType.Waveform || bucketParameters.BucketParametersType == BucketParametersType.WaveformHistory;

            Microsoft.Office.Interop.Excel.Application app = null;
            try
            {
                if (isWaveform)
                {
                    // The template bytes overwrite any file already at the chosen path before
                    // Excel opens it.
                    File.WriteAllBytes(fullPathName, Resources.WaveformChart);
                }
                else
                {
                    File.WriteAllBytes(fullPathName, Resources.CurveChart);
                }

                app = ExcelExtensions.CreateMicrosoftOfficeExcelApp();

                var workbook = ExcelExtensions.OpenWorkbook(fullPathName, app);
                // Called with false before any cell is written. For interop workbooks, calculation
                // is switched to xlCalculationAutomatic just before saving.
                ExcelExtensions.SetCalculationMode(workbook, false, app);
                var chartSheetName = isWaveform ? "Waveforms" : "Curves";
                var dataSheetName = "Data";

                var column = 0;

                var dataWorksheet = ExcelExtensions.GetWorksheetByName(dataSheetName, workbook);
                Chart chart = null;

                // Chart handling happens only for interop workbooks. Otherwise chart stays null
                // and only the data sheet is filled.
                if (ExcelExtensions.IsWorkbookMicrosoftOfficeInterop(workbook))
                {
                    chart = ExcelExtensions.GetChartByName(chartSheetName, workbook) as Chart;
                    SeriesCollection seriesCollection = chart.SeriesCollection();
                    // Excel collections are 1-based and reindex after each delete, so deleting
                    // Item(1) until Count is zero removes every template series.
                    while (seriesCollection.Count > 0)
                    {
                        seriesCollection.Item(1).Delete();
                    }
                    chart.ChartTitle.Text = bucketParameters.Name;
                }

                // Two passes over the outputs. Visible outputs on primary X and Y axes go first,
                // then visible outputs with any secondary axis, so primary series are added to the
                // chart first. Invisible outputs are left out.
                var unorderedData = new List<KeyValuePair<string, Tuple<BucketOutputData, OutputParameters>>>();

                foreach (var outputNameKeyedData in outputData)
                {
                    // First throws if an output name in the data has no matching parameters.
                    var outputParameters = bucketParameters.Outputs.First(o => o.Name == outputNameKeyedData.Key);
                    if (outputParameters.IsVisible)
                    {
                        if (outputParameters.XAxisRank == AxisRank.Primary && outputParameters.YAxisRank == AxisRank.Primary)
                        {
                            unorderedData.Add(new KeyValuePair<string, Tuple<BucketOutputData, OutputParameters>>(outputNameKeyedData.Key, new Tuple<BucketOutputData, OutputParameters>(outputNameKeyedData.Value, outputParameters)));
                        }
                    }
                }

                foreach (var outputNameKeyedData in outputData)
                {
                    var outputParameters = bucketParameters.Outputs.First(o => o.Name == outputNameKeyedData.Key);
                    if (outputParameters.IsVisible)
                    {
                        if (outputParameters.XAxisRank != AxisRank.Primary || outputParameters.YAxisRank != AxisRank.Primary)
                        {
                            unorderedData.Add(new KeyValuePair<string, Tuple<BucketOutputData, OutputParameters>>(outputNameKeyedData.Key, new Tuple<BucketOutputData, OutputParameters>(outputNameKeyedData.Value, outputParameters)));
                        }
                    }
                }

                foreach (var odts in unorderedData)
                {
                    var bucketOutputData = odts.Value.Item1;
                    var outputParameters = odts.Value.Item2;

                    if (isWaveform)
                    {
                        // This runs for every waveform output that has data, so the last one
                        // processed decides the value-axis title.
                        if (ExcelExtensions.IsWorkbookMicrosoftOfficeInterop(workbook) && odts.Value.Item1.DataHistory.Any())
                        {
                            var firstWaveform = bucketOutputData.DataHistory.First().Value as Waveform;
                            var axis = (Microsoft.Office.Interop.Excel.Axis)chart.Axes(Microsoft.Office.Interop.Excel.XlAxisType.xlValue, Microsoft.Office.Interop.Excel.XlAxisGroup.xlPrimary);
                            axis.AxisTitle.Text = firstWaveform.Item2AxisType == AxisType.Voltage ? "Voltage" : "Current";
                        }
                    }

                    // Each event here holds a single DataPoint. All of them are gathered into one
                    // x/y column pair, labelled with event number 1.
                    if (bucketParameters.BucketParametersType == BucketParametersType.DataPointHistory)
                    {
                        var dataPoints = new List<Tuple<double, double>>();
                        foreach (var eventNumberDataPair in bucketOutputData.DataHistory)
                        {
                            var dataPoint = (DataPoint)eventNumberDataPair.Value;
                            dataPoints.Add(new Tuple<double, double>(dataPoint.X, dataPoint.Y));
                        }

                        ExcelExtensions.SetValueForCell(outputParameters.NameAbbreviated, 0, column, dataWorksheet);
                        column = WriteExcelDataPointsAndAddSeries(outputParameters, 1, dataPoints, column, dataWorksheet, chart, workbook);
                    }
                    else
                    {
                        // Otherwise every stored event becomes its own column pair. The
                        // abbreviated output name goes in the header cell above the x column.
                        foreach (var eventNumberDataPair in bucketOutputData.DataHistory)
                        {
                            ExcelExtensions.SetValueForCell(outputParameters.NameAbbreviated, 0, column, dataWorksheet);
                            column = WriteExcelDataPointsAndAddSeries(outputParameters, eventNumberDataPair.Key, eventNumberDataPair.Value, column, dataWorksheet, chart, workbook);
                        }
                    }
                }

                if (ExcelExtensions.IsWorkbookMicrosoftOfficeInterop(workbook))
                {
                    // Checks XAxisRank for every output in the data, including hidden ones. One
                    // secondary X axis is enough to hide the secondary value axis and show the
                    // secondary category axis.
                    if (outputData.Any(od => bucketParameters.Outputs.First(o => o.Name == od.Key).XAxisRank == AxisRank.Secondary))
                    {
                        chart.SetElement(MsoChartElementType.msoElementSecondaryValueAxisNone);
                        chart.SetElement(MsoChartElementType.msoElementSecondaryCategoryAxisShow);
                    }
                }

                if (ExcelExtensions.IsWorkbookMicrosoftOfficeInterop(workbook))
                {
                    chart.Activate();
                }

                if (ExcelExtensions.IsWorkbookMicrosoftOfficeInterop(workbook))
                {
                    app.Calculation = XlCalculation.xlCalculationAutomatic;
                }

                ExcelExtensions.SaveAndCloseWorkbook(fullPathName, workbook, app);
            }
            catch (Exception ex)
            {
                var message = "Exception while exporting to Excel: " + ex.ToString();
                logger.Error("Exception while exporting to Excel", ex);
                MessageBox.Show(message, "Exception While Exporting");
            }
            finally
            {
                ExcelExtensions.TryQuitExcel(app);
            }
        }

        /// <summary>
        /// Writes x values to the column at index column and y values to the next one, starting at
        /// row index 1 under the header row. It returns column + 2, the next free column. Example:
        /// column 0 with 3 points fills rows 2 to 4 of the first two columns and returns 2.
        /// </summary>
        private static int WriteExcelDataPointsAndAddSeries(OutputParameters outputParameters, int eventNumber, object data, int column, object dataWorksheet, Chart chart, object workbook)
        {
            bool isWaveform = false;
            IEnumerable<Tuple<double, double>> dataPoints = null;
            // Waveform and Curve supply their DataPoints. A raw sequence of double pairs is used
            // as is, and any other type throws NotImplementedException.
            if (data is Waveform)
            {
                var waveformData = data as Waveform;
                dataPoints = waveformData.DataPoints;
                isWaveform = true;
            }
            else if (data is Curve)
            {
                var curveData = data as Curve;
                dataPoints = curveData.DataPoints;
            }
            else if (data is IEnumerable<Tuple<double, double>>)
            {
                dataPoints = data as IEnumerable<Tuple<double, double>>;
            }
            else
            {
                throw new NotImplementedException();
            }

            var index = 0; // rows are the index
            // Values go in as one n-by-1 block so each column takes a single range write.
            var values2dArray = new object[dataPoints.Count(), 1];
            foreach (var dataPoint in dataPoints)
            {
                if (isWaveform)
                {
                    var value = dataPoint.Item1;
                    // Waveform x values are written as a formula that multiplies the
                    // invariant-culture value by 10^9, so the cell shows the scaled number.
                    values2dArray[index, 0] = "=" + value.ToStringInvariantCulture() + "*10^9";
                }
                else
                {
                    values2dArray[index, 0] = dataPoint.Item1;
                }
                index++;
            }
            ExcelExtensions.SetValuesForRange(values2dArray, 1, column, dataWorksheet);
            column++;

            // The event number becomes the header of the y column and, below, part of the series
            // name.
            ExcelExtensions.SetValueForCell(eventNumber, 0, column, dataWorksheet);

            index = 0; // rows are the index
            values2dArray = new object[dataPoints.Count(), 1];
            foreach (var dataPoint in dataPoints)
            {
                values2dArray[index, 0] = dataPoint.Item2;
                index++;
            }
            ExcelExtensions.SetValuesForRange(values2dArray, 1, column, dataWorksheet);
            column++;

            // After both increments, column/2 equals the number of data sets written so far.
            // Example: column 500 gives 250 and still adds a series, while column 502 gives 251
            // and adds none.
            if (ExcelExtensions.IsWorkbookMicrosoftOfficeInterop(workbook) && column/2 <= maxNumberOfSeriesToExportToExcel)
            {
                // column - 2 and column - 1 are the x and y columns just written. index + 1 is the
                // last Excel row, because data starts at row 2. With 3 points, the ranges cover
                // rows 2 to 4.
                var xAxisRangeName = ExcelExtensions.GetColumnNameFromNumber(column - 2) + "2:" + ExcelExtensions.GetColumnNameFromNumber(column - 2) + (index + 1);
                var yAxisRangeName = ExcelExtensions.GetColumnNameFromNumber(column - 1) + "2:" + ExcelExtensions.GetColumnNameFromNumber(column - 1) + (index + 1);
                // The series is created from the y range, and its x values are assigned
                // afterwards.
                dynamic series = chart.SeriesCollection().Add((dataWorksheet as Worksheet).Range[yAxisRangeName]);
                series.XValues = (dataWorksheet as Worksheet).Range[xAxisRangeName];
                // Only XAxisRank moves a series to the secondary axis group.
                if (outputParameters.XAxisRank == AxisRank.Secondary)
                {
                    series.AxisGroup = XlAxisGroup.xlSecondary;
                }
                // Names the series like "Abbr #7", from the abbreviated output name and the event
                // number.
                series.Name = outputParameters.NameAbbreviated + " #" + eventNumber;
                series.Format.Line.Weight = 1.5f;
            }

            return column;
        }

        /// <summary>
        /// Linked dock used for image export. Every image method below returns null or writes
        /// nothing while it is null.
        /// </summary>
        internal XamDock CorrespondingXamDock { get; set; }

        private DelegateCommand saveAsImageCommand;
        public DelegateCommand SaveAsImageCommand
        {
            get
            {
                if (saveAsImageCommand == null)
                {
                    // Does nothing without a linked dock. File naming follows the Excel command,
                    // without the doubled-extension cleanup.
                    saveAsImageCommand = new DelegateCommand(() =>
                    {
                        if (CorrespondingXamDock != null)
                        {
                            var saveFileDialog = new SaveFileDialog { DefaultExt = "png", Filter = "PNG (*.png)|*.png" };
                            if (this.IsHistoryBucket())
                            {
                                saveFileDialog.FileName = this.BucketParameters.Name + ".png";
                            }
                            else
                            {
                                saveFileDialog.FileName = this.BucketParameters.Name + " (#" + this.CalculationManagerViewModel.EventNumber.Value + ").png";
                            }
                            if (saveFileDialog.ShowDialog().Value && saveFileDialog.FileName.Equals(string.Empty) == false)
                            {
                                SaveAsPNGToFile(saveFileDialog.FileName);
                            }
                        }
                    });
                }
                return saveAsImageCommand;
            }
        }

        public void SaveAsPNGToFile(string fullPathName)
        {
            // The using block disposes the stream even if encoding throws. File.Create truncates
            // any existing file at the path.
            using (var fileStream = File.Create(fullPathName))
            {
                SaveAsPNGToStream(fileStream);
            }
        }

        /// <summary>
        /// Renders at a requested size, then encodes a single PNG frame into the caller's stream.
        /// The stream is left open.
        /// </summary>
        public void SaveAsPNGToStream(double width, double height, Stream stream)
        {
            if (CorrespondingXamDock != null)
            {
                var bitmap = SaveAsBitmapSource(width, height);
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// Renders the dock at its current layout size.
        /// </summary>
        public void SaveAsPNGToStream(Stream stream)
        {
            if (CorrespondingXamDock != null)
            {
                var bitmap = SaveAsBitmapSource();
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(stream);
            }
        }

        public BitmapSource SaveAsBitmapSource()
        {
            return CorrespondingXamDock != null ? SaveAsBitmapSource(CorrespondingXamDock) : null;
        }

        /// <summary>
        /// Each dimension is raised to at least 100, for example a 50 by 300 request becomes 100 by
        /// 300.
        /// </summary>
        public BitmapSource SaveAsBitmapSource(double width, double height)
        {
            width = System.Math.Max(width, 100);
            height = System.Math.Max(height, 100);

            return CorrespondingXamDock != null ? SaveAsBitmapSource(CorrespondingXamDock, width, height) : null;
        }

        private static BitmapSource SaveAsBitmapSource(XamDock dock)
        {
            return SaveAsBitmapSource((Visual)dock);
        }

        /// <summary>
        /// Sets a temporary size with the requested aspect ratio that never exceeds the requested
        /// size or the current size. The scale is min(ActualWidth/width, ActualHeight/height, 1).
        /// Example: an actual size of 400 by 300 with a request of 800 by 300 gives a scale of 0.5,
        /// so the dock becomes 400 by 150.
        /// </summary>
        private static BitmapSource SaveAsBitmapSource(XamDock dock, double width, double height)
        {
            var originalRenderWidth = dock.Width;
            var originalRenderHeight = dock.Height;

            var originalRenderHorizontalAlignment = dock.HorizontalAlignment;
            var originalRenderVerticalAlignment = dock.VerticalAlignment;

            var renderScalingHorizontal = System.Math.Min(dock.ActualWidth/width, 1);
            var renderScalingVertical = System.Math.Min(dock.ActualHeight/height, 1);

            var renderScaling = System.Math.Min(renderScalingHorizontal, renderScalingVertical);
            dock.Width = width*renderScaling;
            dock.Height = height*renderScaling;
            // Top-left alignment keeps the resized content at the origin, which the bounds-based
            // bitmap size relies on.
            dock.HorizontalAlignment = HorizontalAlignment.Left;
            dock.VerticalAlignment = VerticalAlignment.Top;

            // Lets layout apply the new size before rendering. Without it, the bitmap would
            // capture the old layout.
            RenderExtensions.WaitForRenderToComplete();

            var bitmap = SaveAsBitmapSource((Visual)dock);

            // Restores the saved Width, Height and alignments, so the visible dock returns to its
            // earlier layout.
            dock.Width = originalRenderWidth;
            dock.Height = originalRenderHeight;
            dock.HorizontalAlignment = originalRenderHorizontalAlignment;
            dock.VerticalAlignment = originalRenderVerticalAlignment;
            return bitmap;
        }

        private static BitmapSource SaveAsBitmapSource(Visual dock)
        {

            // At 96 dpi, one pixel matches one device-independent unit.
            var dpi = 96;

            var bounds = VisualTreeHelper.GetDescendantBounds(dock);

            // The bounds offset is added to the size so content that starts away from the origin
            // is not cut off.
            double height = bounds.Height + bounds.Y;
            double width = bounds.Width + bounds.X;

            // Sizes are rounded away from zero, so 199.5 becomes 200 pixels.
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)System.Math.Round(width, MidpointRounding.AwayFromZero), (int)System.Math.Round(height, MidpointRounding.AwayFromZero), dpi, dpi, PixelFormats.Pbgra32);

            bitmap.Render(dock);
            return bitmap;
        }
    }
}
