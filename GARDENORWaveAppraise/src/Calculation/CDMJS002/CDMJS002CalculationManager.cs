/*
 * Builds the CDM JS-002 appraisal for an imported current waveform. It adds standard-specific
 * initial inputs, wires a dataflow pipeline of elements, and lays out the chart annotations and
 * result-table outputs that show the pipeline's values. Elements are linked only by shared binding
 * strings. Initial inputs and base elements publish values under keys; one CDMJS002Calculation
 * element reads current, voltage, target size and the bandwidth flag; each per-measurement element
 * reads that calculation's result and republishes one property under its own key. Output elements
 * expose chosen keys, and bucket outputs and annotations refer to them by the key plus " Output".
 * Total charge and capacitance come from a separate chain that trims and integrates the current.
 */
using GARDENOR.Framework.Calculation;
using GARDENOR.Framework.Units;
using GARDENOR.Math;
using GARDENOR.Math.Pipelined;
using GARDENOR.Math.Pipelined.Elements.Boolean;
using GARDENOR.Math.Pipelined.Elements.DataPoint;
using GARDENOR.Math.Pipelined.Elements.Waveform;
using GARDENOR.WaveAppraise.Model;
using GARDENOR.WaveAppraise.Settings;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using DataPoint = GARDENOR.Math.DataTypes.DataPoint;
using LineSegment = GARDENOR.Math.DataTypes.LineSegment;

namespace GARDENOR.WaveAppraise.Calculation.CDMJS002
{
    public class CDMJS002CalculationManager : WaveAppraiseCalculationManager
    {
        private static readonly ILog Logger =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Properties

        /// <summary>
        /// Keys are binding names in the pipeline: an element whose Output.Binding is a key
        /// publishes that value, and any input bound to the same string reads it, so a key must be
        /// spelled identically at every writer and reader.
        /// </summary>
        private const string PeakCurrentValueKey = "Peak Current Value";
        private const string PeakCurrentDataPointKey = "Peak Current Data Point";
        private const string PeakCurrentAbsoluteDataPointKey = "Peak Current Absolute Data Point";
        private const string PeakCurrentMaxKey = "Peak Current Max";
        private const string PeakCurrentMaxSignedKey = "Peak Current Max Signed";
        private const string PeakCurrentMinKey = "Peak Current Min";
        private const string PeakCurrentMinSignedKey = "Peak Current Min Signed";
        private const string PeakCurrentPassKey = "Peak Current Pass";

        private const string HeadTypeKey = "Head Type";

        private const string RiseTimeMaxKey = "Rise Time Max";
        private const string RiseTimeMinKey = "Rise Time Min";
        private const string RiseTimePassKey = "Rise Time Pass";

        private const string FullWidthHalfMaxMaxKey = "Full Width Half Max Max";
        private const string FullWidthHalfMaxMinKey = "Full Width Half Max Min";
        private const string FullWidthHalfMaxPassKey = "Full Width Half Max Pass";
        private const string FullWidthHalfMaxLineSegmentKey = "Full Width Half Max Line Segment";

        private const string UndershootMaxSignedPercentKey = "Undershoot Max Signed Percent";
        private const string UndershootMaxPercentKey = "Undershoot Max Percent";
        private const string UndershootMaxSignedValueKey = "Undershoot Max Signed Value";
        private const string UndershootPassKey = "Undershoot Pass";
        private const string UndershootDataPointKey = "Undershoot Data Point";
        private const string UndershootMaxZeroSignedValueKey = "Undershoot Max Zero Signed Value";

        private const string FullWidthHalfMaxTimeKey = "Full Width Half Max Time";

        private const string TotalChargeKey = "Total Charge";
        private const string CapacitanceKey = "Capacitance";

        private const string PointsAroundPeakToAverageKey = "Points Around Peak To Average";

        private const string OscilloscopeBandwidthMegahertzKey = "Oscilloscope Bandwidth Megahertz";
        private const string OscilloscopeHighBandwidthMegahertzThresholdKey = "Oscilloscope High-Bandwidth Megahertz Threshold";
        private const string OscilloscopeIsHighBandwidthKey = "Oscilloscope Is High Bandwidth";
        private const string IsLargeTargetKey = "Is Large Target";

        /// <summary>
        /// Intermediate keys of the charge and capacitance chain; they are written and read only
        /// inside GenerateCapacitanceAndTotalChargePipelineElements.
        /// </summary>
        private const string CurrentThroughDUTAbsoluteAfterMaxTimeKey = "Current Through DUT Absolute After Max Time";

        private const string CurrentThroughDUTAfterZeroTimeKey = "Current Through DUT After Zero Time";
        private const string EndOfInitialSpikeDataPointKey = "End of Initial Spike DataPoint";
        private const string EndOfInitialSpikeTimeKey = "End of Initial Spike Time";
        private const string InitialSpikeWaveformKey = "Initial Spike Waveform";

        #endregion Properties

        /// <summary>
        /// Passes WaveformType.CDM and both settings objects to the base class, which holds them;
        /// the two typed properties below recast them on each access.
        /// </summary>
        public CDMJS002CalculationManager(
            CDMJS002Standard cdmStandardSettings,
            CDMDisplay cdmDisplaySettings)
            : base(WaveformType.CDM,
                  cdmStandardSettings,
                  cdmDisplaySettings)
        {
        }

        /// <summary>
        /// The "as" casts give null when the stored settings are of another type, which is why
        /// GenerateImportedWaveformInitialInputs checks CDMStandardSettings before reading from it.
        /// </summary>
        private CDMJS002Standard CDMStandardSettings => StandardSettings as CDMJS002Standard;
        private CDMDisplay CDMDisplaySettings => DisplaySettings as CDMDisplay;

        /// <summary>
        /// Starts from the base class's inputs and appends the JS-002 values under their keys, so
        /// pipeline elements can bind to them. Throws ArgumentNullException for a null waveform, or
        /// when the standard settings are not a CDMJS002Standard.
        /// </summary>
        internal override IEnumerable<KeyValuePair<string, object>> GenerateImportedWaveformInitialInputs(ImportedWaveform importedWaveform)
        {
            if (importedWaveform == null)
            {
                throw new ArgumentNullException("importedWaveform cannot be null");
            }

            if (CDMStandardSettings == null)
            {
                throw new ArgumentNullException("CDMStandardSettings cannot be null");
            }

            // Several of these keys feed elements built later. IsLargeTargetKey goes to the
            // calculation element; it is true only when the waveform's DUT is LargeTarget and
            // false for every other DUT type. The bandwidth and threshold keys go to the
            // high-bandwidth comparison. HeadTypeKey is echoed to the properties table.
            var waveformInitialInputs= new List<KeyValuePair<string, object>>(base.GenerateImportedWaveformInitialInputs(importedWaveform))
            {
                new KeyValuePair<string, object>("Standard", "CDM JS-002"),
                new KeyValuePair<string, object>(HeadTypeKey, importedWaveform.CDMHead),
                new KeyValuePair<string, object>("Zero Offset Cutoff Time", CDMStandardSettings.ZeroOffsetCutoffTime),
                new KeyValuePair<string, object>(OscilloscopeBandwidthMegahertzKey, importedWaveform.OscilloscopeBandwidthMegahertz),
                new KeyValuePair<string, object>(IsLargeTargetKey, importedWaveform.DUT == DUTType.LargeTarget),
                new KeyValuePair<string, object>(OscilloscopeHighBandwidthMegahertzThresholdKey, CDMStandardSettings.HighBandwidthThresholdMegahertz),
                new KeyValuePair<string, object>(PointsAroundPeakToAverageKey, CDMStandardSettings.PointsAroundPeakToAverage)
            };

            return waveformInitialInputs;
        }

        /// <summary>
        /// Takes the base class's bucket groups, locates the waveform, measurements and properties
        /// buckets by name, clamps the chart's time axis, and fills the buckets with this
        /// standard's outputs and annotations.
        /// </summary>
        protected override IEnumerable<BucketGroup> GeneratePipelineBucketGroups()
        {
            // Every output and annotation added below gets this empty string as its ContextName.
            string context = string.Empty;

            var bucketGroups = new List<BucketGroup>(base.GeneratePipelineBucketGroups());

            // First throws InvalidOperationException when no group or bucket matches, so the base
            // class must supply these exact names.
            var waveformBucketGroup = bucketGroups.First(bg => bg.Name == "Waveform Group");
            // Picks the first bucket whose name starts with "CDM"; the "as" cast gives null if
            // that bucket is not a WaveformBucket.
            var waveformBucket = waveformBucketGroup.Buckets.First(b => b.Name.StartsWith("CDM")) as WaveformBucket;
            // Fixes the visible time range to the display settings' chart limits instead of
            // letting the axis follow the data.
            waveformBucket.PrimaryXAxis.EnforcedMinimumValue = CDMDisplaySettings.ChartMinimumTime;
            waveformBucket.PrimaryXAxis.EnforcedMaximumValue = CDMDisplaySettings.ChartMaximumTime;

            var measurementsGroup = bucketGroups.First(bg => bg.Name == "Measurements Group");
            var measurementsBucket = measurementsGroup.Buckets.First(b => b.Name == "MEASUREMENTS");

            var propertiesGroup = bucketGroups.First(bg => bg.Name == "Properties Group");
            var propertiesBucket = propertiesGroup.Buckets.First(b => b.Name == "PROPERTIES");

            // The three buckets are filled in place; the same group list, now modified, is
            // returned.
            PopulateWaveformAndMeasurementBuckets(waveformBucket, measurementsBucket, propertiesBucket,
                context);

            return bucketGroups;
        }

        /// <summary>
        /// The chart line marks the peak current data point. The four table outputs share the
        /// abbreviated name "Max Current (Ip)" and differ only in ColumnName, which spreads value,
        /// verdict and limits across the Value, Pass?, Min and Max columns.
        /// </summary>
        private static void AddAveragePeakCurrentMeasurementsAndAnnotations(Bucket waveformBucket, Bucket measurementsBucket, string context)
        {
            waveformBucket.AddAnnotation(new HorizontalLineToPointAnnotation
            {
                Name = "Peak Current Data Point Output",
                NameAbbreviated = "Max Current (Ip)",
                StrokeColor = Colors.Red,
                StrokeThickness = 2,
                XAxisRank = AxisRank.Primary,
                YAxisRank = AxisRank.Primary,
                ContextName = context
            });

            // Names here pair with the keys published in
            // GenerateAveragePeakCurrentPipelineElements plus " Output", for example
            // PeakCurrentValueKey; renaming one side without the other leaves the entry unmatched.
            measurementsBucket.AddOutput(new OutputParameters
            {
                Name = "Peak Current Value Output",
                NameAbbreviated = "Max Current (Ip)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = Framework.Units.SIUnitType.Current,
                ColumnName = "Value"
            });

            measurementsBucket.AddOutput(new OutputParameters
            {
                Name = "Peak Current Pass Output",
                NameAbbreviated = "Max Current (Ip)",
                OutputType = typeof(bool).AssemblyQualifiedName,
                BooleanFormat = Framework.Calculation.BooleanFormat.YesNo,
                ContextName = context,
                ColumnName = "Pass?"
            });

            // The Min and Max columns take the signed allowed-limit keys, not PeakCurrentMinKey or
            // PeakCurrentMaxKey.
            measurementsBucket.AddOutput(new OutputParameters
            {
                Name = "Peak Current Min Signed Output",
                NameAbbreviated = "Max Current (Ip)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = Framework.Units.SIUnitType.Current,
                ColumnName = "Min"
            });

            measurementsBucket.AddOutput(new OutputParameters
            {
                Name = "Peak Current Max Signed Output",
                NameAbbreviated = "Max Current (Ip)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = Framework.Units.SIUnitType.Current,
                ColumnName = "Max"
            });
        }

        /// <summary>
        /// Marks the rise-time start and end points on the chart, then adds the rise-time value,
        /// verdict and allowed limits to the measurements table.
        /// </summary>
        private static void AddRiseTimeMeasurementsAndAnnotations(Bucket waveformBucket, Bucket measurementsBucket, string context)
        {
            waveformBucket.AddAnnotation(new VerticalLineToPointAnnotation
            {
                Name = "Rise Time Start Data Point Output",
                NameAbbreviated = "Rise Time Start Data Point",
                StrokeColor = Colors.Red,
                StrokeThickness = 2,
                XAxisRank = AxisRank.Primary,
                YAxisRank = AxisRank.Primary,
                ContextName = context
            });
            // Has the same Name as the vertical annotation above, so both draw to the same start
            // point: one line from the time axis and one from the current axis.
            waveformBucket.AddAnnotation(new HorizontalLineToPointAnnotation
            {
                Name = "Rise Time Start Data Point Output",
                NameAbbreviated = "Rise Time Start Data Point",
                StrokeColor = Colors.Red,
                StrokeThickness = 2,
                XAxisRank = AxisRank.Primary,
                YAxisRank = AxisRank.Primary,
                ContextName = context
            });

            waveformBucket.AddAnnotation(new VerticalLineToPointAnnotation
            {
                Name = "Rise Time End Data Point Output",
                NameAbbreviated = "Rise Time End Data Point",
                StrokeColor = Colors.Red,
                StrokeThickness = 2,
                XAxisRank = AxisRank.Primary,
                YAxisRank = AxisRank.Primary,
                ContextName = context
            });
            // Again shares its Name with the vertical annotation before it, giving the end point
            // the same pair of guide lines.
            waveformBucket.AddAnnotation(new HorizontalLineToPointAnnotation
            {
                Name = "Rise Time End Data Point Output",
                NameAbbreviated = "Rise Time End Data Point",
                StrokeColor = Colors.Red,
                StrokeThickness = 2,
                XAxisRank = AxisRank.Primary,
                YAxisRank = AxisRank.Primary,
                ContextName = context
            });

            // Reads RiseTimePassKey; the value, min and max outputs below pair with "Rise Time
            // Value", RiseTimeMinKey and RiseTimeMaxKey.
            measurementsBucket.AddOutput(new OutputParameters
            {
                Name = "Rise Time Pass Output",
                NameAbbreviated = "Rise Time (Tr)",
                OutputType = typeof(bool).AssemblyQualifiedName,
                BooleanFormat = Framework.Calculation.BooleanFormat.YesNo,
                ContextName = context,
                ColumnName = "Pass?"
            });

            measurementsBucket.AddOutput(new OutputParameters
            {
                Name = "Rise Time Value Output",
                NameAbbreviated = "Rise Time (Tr)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = Framework.Units.SIUnitType.Time,
                ColumnName = "Value",
            });

            measurementsBucket.AddOutput(new OutputParameters
            {
                Name = "Rise Time Min Output",
                NameAbbreviated = "Rise Time (Tr)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = Framework.Units.SIUnitType.Time,
                ColumnName = "Min"
            });

            measurementsBucket.AddOutput(new OutputParameters
            {
                Name = "Rise Time Max Output",
                NameAbbreviated = "Rise Time (Tr)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = Framework.Units.SIUnitType.Time,
                ColumnName = "Max"
            });
        }

        /// <summary>
        /// Draws the full-width-at-half-max span as one line segment and lists its duration,
        /// verdict and limits.
        /// </summary>
        private static void AddFullWidthAtHalfMaxMeasurementsAndAnnotations(Bucket waveformBucket, Bucket measurementsBucket,
            string context)
        {
            // Shows the segment that GenerateFullWidthAtHalfMaxPipelineElements builds from the
            // start and end data points.
            waveformBucket.AddAnnotation(new LineSegmentAnnotation
            {
                Name = "Full Width Half Max Line Segment Output",
                NameAbbreviated = "Full Width at Half Max",
                StrokeColor = Colors.Red,
                StrokeThickness = 2,
                XAxisRank = AxisRank.Primary,
                YAxisRank = AxisRank.Primary,
                ContextName = context
            });

            // The Value column reads FullWidthHalfMaxTimeKey, where CDMJS002FullWidthHalfMaxValue
            // publishes its result.
            measurementsBucket.AddOutput(new OutputParameters
            {
                Name = "Full Width Half Max Time Output",
                NameAbbreviated = "FWHM",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = Framework.Units.SIUnitType.Time,
                ColumnName = "Value"
            });

            measurementsBucket.AddOutput(new OutputParameters
            {
                Name = "Full Width Half Max Pass Output",
                NameAbbreviated = "FWHM",
                OutputType = typeof(bool).AssemblyQualifiedName,
                BooleanFormat = Framework.Calculation.BooleanFormat.YesNo,
                ContextName = context,
                ColumnName = "Pass?"
            });

            measurementsBucket.AddOutput(new OutputParameters
            {
                Name = "Full Width Half Max Min Output",
                NameAbbreviated = "FWHM",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = Framework.Units.SIUnitType.Time,
                ColumnName = "Min"
            });

            measurementsBucket.AddOutput(new OutputParameters
            {
                Name = "Full Width Half Max Max Output",
                NameAbbreviated = "FWHM",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = Framework.Units.SIUnitType.Time,
                ColumnName = "Max"
            });
        }

        /// <summary>
        /// Marks the undershoot point on the chart and lists the undershoot value, verdict, allowed
        /// value and allowed percentage.
        /// </summary>
        private static void AddUndershootMeasurementsAndAnnotations(Bucket waveformBucket, Bucket measurementsBucket, string context)
        {
            waveformBucket.AddAnnotation(new HorizontalLineToPointAnnotation
            {
                Name = "Undershoot Data Point Output",
                NameAbbreviated = "Undershoot Current (Ip2)",
                StrokeColor = Colors.Red,
                StrokeThickness = 2,
                XAxisRank = AxisRank.Primary,
                YAxisRank = AxisRank.Primary,
                ContextName = context
            });

            // The Value column reads UndershootMaxZeroSignedValueKey, which holds the output of
            // CDMJS002UndershootValue.
            measurementsBucket.AddOutput(new OutputParameters
            {
                Name = "Undershoot Max Zero Signed Value Output",
                NameAbbreviated = "Undershoot (Ip2)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = Framework.Units.SIUnitType.Current,
                ColumnName = "Value"
            });

            measurementsBucket.AddOutput(new OutputParameters
            {
                Name = "Undershoot Pass Output",
                NameAbbreviated = "Undershoot (Ip2)",
                OutputType = typeof(bool).AssemblyQualifiedName,
                BooleanFormat = Framework.Calculation.BooleanFormat.YesNo,
                ContextName = context,
                ColumnName = "Pass?"
            });

            measurementsBucket.AddOutput(new OutputParameters
            {
                Name = "Undershoot Max Signed Value Output",
                NameAbbreviated = "Undershoot (Ip2)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = Framework.Units.SIUnitType.Current,
                ColumnName = "Max"
            });

            // A Ratio shown with the standard "P1" format prints a fraction as a percentage with
            // one decimal, so 0.125 appears as 12.5 %.
            measurementsBucket.AddOutput(new OutputParameters
            {
                Name = "Undershoot Max Signed Percent Output",
                NameAbbreviated = "Undershoot (Ip2)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = Framework.Units.SIUnitType.Ratio,
                ColumnName = "Max %",
                NumberFormat = "P1"
            });
        }

        private static void AddCapacitanceAndTotalChargeMeasurements(Bucket measurementsBucket, string context)
        {
        }
        
        /// <summary>
        /// Appends this standard's elements to the base class's list: the bandwidth flag first,
        /// then the calculation element that reads it, then the per-measurement groups that read
        /// the calculation's result.
        /// </summary>
        protected override IEnumerable<Math.Pipelined.Element> GeneratePipelineElements()
        {
            var elements = new List<Math.Pipelined.Element>(base.GeneratePipelineElements());

            elements.AddRange(GenerateOscilloscopeIsHighBandwidthPipelineElements());
            
            // The single calculation element every Extract... element reads from; its output
            // binding "CDMJS002Calculation" must match the input binding set in
            // ExtractCDMJS002StandardProperty.
            var cdmStandardElement = new CDMJS002Calculation();
            cdmStandardElement.Output.Binding = "CDMJS002Calculation";
            // "Current Through DUT" and "Signed Voltage" are not published in this file, so they
            // must come from the base elements added above.
            cdmStandardElement.FindInput("waveform").Binding = "Current Through DUT";
            cdmStandardElement.FindInput("signedVoltage").Binding = "Signed Voltage";
            cdmStandardElement.FindInput("isLargeTarget").Binding = IsLargeTargetKey;
            cdmStandardElement.FindInput("oscilloscopeIsHighBandwidth").Binding = OscilloscopeIsHighBandwidthKey;
            elements.Add(cdmStandardElement);
            
            // Exposes the head type from the initial inputs for the properties table's "Head Type
            // Output".
            elements.Add(WaveAppraiseCalculationManagerExtensions.CreateOutputElement<string>(HeadTypeKey));

            elements.AddRange(GenerateAveragePeakCurrentPipelineElements());

            elements.AddRange(GenerateRiseTimePipelineElements());
            
            elements.AddRange(GenerateFullWidthAtHalfMaxPipelineElements());

            elements.AddRange(GenerateUndershootPipelineElements());

            elements.AddRange(GenerateCapacitanceAndTotalChargePipelineElements());

            return elements;
        }

        /// <summary>
        /// Pairs each boolean pass key produced by the pipeline with its display label; only these
        /// four measurements appear, so total charge and capacitance are not among the checked
        /// values.
        /// </summary>
        protected override IEnumerable<Tuple<string, string>> GetKeyAndTextValuesToCheck()
        {
            return new List<Tuple<string, string>>
            {
                new Tuple<string, string>(PeakCurrentPassKey, "Peak Current"),
                new Tuple<string, string>(RiseTimePassKey, "Rise Time"),
                new Tuple<string, string>(FullWidthHalfMaxPassKey, "Full Width Half Max"),
                new Tuple<string, string>(UndershootPassKey, "Undershoot")
            };
        }

        /// <summary>
        /// Turns the imported bandwidth and the configured threshold into the boolean that the
        /// calculation element reads as oscilloscopeIsHighBandwidth.
        /// </summary>
        private static IEnumerable<Math.Pipelined.Element> GenerateOscilloscopeIsHighBandwidthPipelineElements()
        {
            var elements = new List<Math.Pipelined.Element>();

            // Echoes the raw bandwidth so the properties table can list it.
            elements.Add(WaveAppraiseCalculationManagerExtensions.CreateOutputElement<double>(OscilloscopeBandwidthMegahertzKey));

            // value1 is the scope's bandwidth and value2 the threshold from the standard settings;
            // by the element's name, a scope whose bandwidth equals the threshold counts as high
            // bandwidth.
            var greaterThanOrEqual = new GreaterThanOrEqual();
            greaterThanOrEqual.Output.Binding = OscilloscopeIsHighBandwidthKey;
            greaterThanOrEqual.FindInput("value1").Binding = OscilloscopeBandwidthMegahertzKey;
            greaterThanOrEqual.FindInput("value2").Binding = OscilloscopeHighBandwidthMegahertzThresholdKey;
            elements.Add(greaterThanOrEqual);

            // This overload receives the element itself rather than a key, and also exposes the
            // flag as an output.
            elements.Add(WaveAppraiseCalculationManagerExtensions.CreateOutputElement<bool>(greaterThanOrEqual));

            return elements;
        }

        /// <summary>
        /// Each entry pulls one peak-current property off the shared calculation result and exposes
        /// it: the measured value, the data point for the chart line, the allowed range and the
        /// pass verdict.
        /// </summary>
        private static IEnumerable<Math.Pipelined.Element> GenerateAveragePeakCurrentPipelineElements()
        {
            var elements = new List<Math.Pipelined.Element>();

            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<double>(new CDMJS002PeakCurrentValue(), PeakCurrentValueKey));
            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<DataPoint>(new CDMJS002PeakCurrentDataPoint(), PeakCurrentDataPointKey));
            // Allowed limits are published under the signed keys that the Min and Max columns
            // read.
            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<double>(new CDMJS002PeakCurrentAllowedMinimum(), PeakCurrentMinSignedKey));
            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<double>(new CDMJS002PeakCurrentAllowedMaximum(), PeakCurrentMaxSignedKey));
            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<bool>(new CDMJS002PeakCurrentIsPassing(), PeakCurrentPassKey));

            return elements;
        }

        /// <summary>
        /// Same pattern for rise time. The start and end data points feed the chart annotations,
        /// and the value, limits and verdict feed the table.
        /// </summary>
        private static IEnumerable<Math.Pipelined.Element> GenerateRiseTimePipelineElements()
        {
            var elements = new List<Math.Pipelined.Element>();

            // Literal keys are used here, not constants; they must match the annotation and output
            // names in AddRiseTimeMeasurementsAndAnnotations minus " Output".
            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<DataPoint>(new CDMJS002RiseTimeEndDataPoint(), "Rise Time End Data Point"));
            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<DataPoint>(new CDMJS002RiseTimeStartDataPoint(), "Rise Time Start Data Point"));
            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<double>(new CDMJS002RiseTimeValue(), "Rise Time Value"));
            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<double>(new CDMJS002RiseTimeAllowedMinimum(), RiseTimeMinKey));
            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<double>(new CDMJS002RiseTimeAllowedMaximum(), RiseTimeMaxKey));
            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<bool>(new CDMJS002RiseTimeIsPassing(), RiseTimePassKey));

            return elements;
        }

        /// <summary>
        /// The half-max start and end points are extracted without their own outputs and joined
        /// into a LineSegment for the chart, while the duration, limits and verdict are extracted
        /// and exposed individually.
        /// </summary>
        private static IEnumerable<Math.Pipelined.Element> GenerateFullWidthAtHalfMaxPipelineElements()
        {
            var elements = new List<Math.Pipelined.Element>();

            // Only the extraction, with no output element, since these points are used solely as
            // inputs to the segment below.
            var fwhmStart = ExtractCDMJS002StandardProperty(new CDMJS002FullWidthHalfMaxStartDataPoint(),
                "Full Width Half Max Start DataPoint");
            elements.Add(fwhmStart);

            var fwhmEnd = ExtractCDMJS002StandardProperty(new CDMJS002FullWidthHalfMaxEndDataPoint(),
                "Full Width Half Max End DataPoint");
            elements.Add(fwhmEnd);

            // Reads the two points through their elements' output bindings, so the literal keys
            // above are defined in one place only.
            var createLineSegment = new CreateLineSegment();
            createLineSegment.Output.Binding = FullWidthHalfMaxLineSegmentKey;
            createLineSegment.FindInput("dataPoint1").Binding = fwhmStart.Output.Binding;
            createLineSegment.FindInput("dataPoint2").Binding = fwhmEnd.Output.Binding;
            elements.Add(createLineSegment);

            // Exposes the segment for the "Full Width Half Max Line Segment Output" annotation.
            elements.Add(WaveAppraiseCalculationManagerExtensions.CreateOutputElement<LineSegment>(createLineSegment));

            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<double>(new CDMJS002FullWidthHalfMaxValue(), FullWidthHalfMaxTimeKey));
            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<double>(new CDMJS002FullWidthHalfMaxAllowedMinimum(), FullWidthHalfMaxMinKey));
            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<double>(new CDMJS002FullWidthHalfMaxAllowedMaximum(), FullWidthHalfMaxMaxKey));
            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<bool>(new CDMJS002FullWidthHalfMaxIsPassing(), FullWidthHalfMaxPassKey));

            return elements;
        }

        /// <summary>
        /// Extracts the undershoot value, its data point, both allowed maxima (as a percentage and
        /// as a value) and the verdict, each exposed for the table or chart.
        /// </summary>
        private static IEnumerable<Math.Pipelined.Element> GenerateUndershootPipelineElements()
        {
            var elements = new List<Math.Pipelined.Element>();

            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<double>(new CDMJS002UndershootValue(), UndershootMaxZeroSignedValueKey));
            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<DataPoint>(new CDMJS002UndershootDataPoint(), UndershootDataPointKey));
            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<double>(new CDMJS002UndershootAllowedMaximumPercent(), UndershootMaxSignedPercentKey));
            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<double>(new CDMJS002UndershootAllowedMaximumValue(), UndershootMaxSignedValueKey));
            elements.AddRange(ExtractCDMJS002StandardPropertyAndOutputIt<bool>(new CDMJS002UndershootIsPassing(), UndershootPassKey));

            return elements;
        }

        /// <summary>
        /// Builds two charge integrals from "Current Through DUT". Total charge integrates
        /// everything from the "Zero Value" boundary onward. Capacitance integrates only the
        /// initial spike, which ends where the absolute current, after its maximum, first reaches
        /// "Zero Value", and divides that charge by the signed voltage.
        /// </summary>
        private static IEnumerable<Math.Pipelined.Element> GenerateCapacitanceAndTotalChargePipelineElements()
        {
            var elements = new List<Math.Pipelined.Element>();

            // Drops samples before the "Zero Value" boundary; both integrals start from this
            // trimmed waveform.
            var trimStart = new TrimStart();
            trimStart.Output.Binding = CurrentThroughDUTAfterZeroTimeKey;
            trimStart.FindInput("input").Binding = "Current Through DUT";
            trimStart.FindInput("boundary").Binding = "Zero Value";
            elements.Add(trimStart);

            // Total charge is the integral of current over time across the whole trimmed waveform.
            var integrate = new Integral();
            integrate.Output.Binding = TotalChargeKey;
            integrate.FindInput("input").Binding = trimStart.Output.Binding;
            elements.Add(integrate);

            elements.Add(WaveAppraiseCalculationManagerExtensions.CreateOutputElement<double>(integrate));

            // Starting at the time of the absolute maximum makes the threshold search below look
            // only after the peak, not on the rising edge.
            var trimStartAfterMaxTime = new TrimStart();
            trimStartAfterMaxTime.Output.Binding = CurrentThroughDUTAbsoluteAfterMaxTimeKey;
            trimStartAfterMaxTime.FindInput("input").Binding = "Current Through DUT Absolute";
            trimStartAfterMaxTime.FindInput("boundary").Binding = "Current Through DUT Absolute Max Time";
            elements.Add(trimStartAfterMaxTime);

            // The first point after the peak that reaches the "Zero Value" threshold marks where
            // the initial spike ends.
            var getEndOfInitialSpikeDataPoint = new FirstDataPointAtYThreshold();
            getEndOfInitialSpikeDataPoint.Output.Binding = EndOfInitialSpikeDataPointKey;
            getEndOfInitialSpikeDataPoint.FindInput("input").Binding = trimStartAfterMaxTime.Output.Binding;
            getEndOfInitialSpikeDataPoint.FindInput("threshold").Binding = "Zero Value";
            elements.Add(getEndOfInitialSpikeDataPoint);

            // Reduces that point to its time so it can serve as a trim boundary.
            var getEndOfInitialSpikeTime = new DataPointXValue();
            getEndOfInitialSpikeTime.Output.Binding = EndOfInitialSpikeTimeKey;
            getEndOfInitialSpikeTime.FindInput("point").Binding = getEndOfInitialSpikeDataPoint.Output.Binding;
            elements.Add(getEndOfInitialSpikeTime);

            // Trims the zero-trimmed waveform, not the raw one, so the spike runs from the same
            // start as the total charge up to the end-of-spike time.
            var trimEnd = new TrimEnd();
            trimEnd.Output.Binding = InitialSpikeWaveformKey;
            trimEnd.FindInput("input").Binding = trimStart.Output.Binding;
            trimEnd.FindInput("boundary").Binding = getEndOfInitialSpikeTime.Output.Binding;
            elements.Add(trimEnd);

            var integrateInitialSpike = new Integral();
            integrateInitialSpike.Output.Binding = "Initial Spike Charge";
            integrateInitialSpike.FindInput("input").Binding = trimEnd.Output.Binding;
            elements.Add(integrateInitialSpike);

            // C = Q / V: the charge of the initial spike over the test voltage.
            var capacitance = new Math.Pipelined.Elements.Arithmetic.Divide();
            // For example, an initial spike charge of 5 nC at a signed voltage of 500 V gives 5e-9
            // / 500 = 1e-11 F, or 10 pF.
            capacitance.Output.Binding = CapacitanceKey;
            capacitance.FindInput("dividend").Binding = integrateInitialSpike.Output.Binding;
            capacitance.FindInput("divisor").Binding = "Signed Voltage";
            elements.Add(capacitance);

            elements.Add(WaveAppraiseCalculationManagerExtensions.CreateOutputElement<double>(capacitance));

            return elements;
        }

        /// <summary>
        /// Wires a property element to the shared calculation result and returns it with an output
        /// element of type T bound to the same key, so each property takes one extraction step and
        /// one output step.
        /// </summary>
        private static IEnumerable<Math.Pipelined.Element> ExtractCDMJS002StandardPropertyAndOutputIt<T>(Math.Pipelined.Element cdmJS002StandardElement,
            string outputBinding)
        {
            var element = ExtractCDMJS002StandardProperty(cdmJS002StandardElement, outputBinding);

            return new List<Math.Pipelined.Element>
            {
                element,
                WaveAppraiseCalculationManagerExtensions.CreateOutputElement<T>(element.Output.Binding)
            };
        }

        /// <summary>
        /// Changes the element passed in rather than copying it: the output goes to the given key
        /// and the "cdmJS002Standard" input to the calculation element's "CDMJS002Calculation"
        /// binding. Each caller passes a new instance for that reason.
        /// </summary>
        private static Math.Pipelined.Element ExtractCDMJS002StandardProperty(Math.Pipelined.Element cdmJS002StandardElement,
            string outputBinding)
        {
            cdmJS002StandardElement.Output.Binding = outputBinding;
            cdmJS002StandardElement.FindInput("cdmJS002Standard").Binding = "CDMJS002Calculation";
            return cdmJS002StandardElement;
        }

        /// <summary>
        /// Adds the two property rows, then the four measurement groups' table outputs and chart
        /// annotations, all under the same context.
        /// </summary>
        private void PopulateWaveformAndMeasurementBuckets(WaveformBucket waveformBucket, Bucket measurementsBucket,
            Bucket propertiesBucket,
            string context)
        {
            // Pairs with the bandwidth key echoed in
            // GenerateOscilloscopeIsHighBandwidthPipelineElements.
            propertiesBucket.AddOutput(new OutputParameters
            {
                Name = "Oscilloscope Bandwidth Megahertz Output",
                NameAbbreviated = "Oscilloscope Bandwidth (MHz)",
                OutputType = typeof(string).AssemblyQualifiedName,
                ContextName = context,
                ColumnName = "Value"
            });

            propertiesBucket.AddOutput(new OutputParameters
            {
                Name = "Head Type Output",
                NameAbbreviated = "CDM Head",
                OutputType = typeof(string).AssemblyQualifiedName,
                ContextName = context,
                ColumnName = "Value"
            });

            // Each helper appends to the shared buckets, so this call order decides the order of
            // rows and annotations.
            AddAveragePeakCurrentMeasurementsAndAnnotations(waveformBucket, measurementsBucket, context);
            AddRiseTimeMeasurementsAndAnnotations(waveformBucket, measurementsBucket, context);
            AddFullWidthAtHalfMaxMeasurementsAndAnnotations(waveformBucket, measurementsBucket, context);
            AddUndershootMeasurementsAndAnnotations(waveformBucket, measurementsBucket, context);
            AddCapacitanceAndTotalChargeMeasurements(measurementsBucket, context);
        }
    }
}
