/*
 * Configures the HBM 0-ohm JS-001 appraisal on top of the shared wave-appraise manager. It adds
 * the standard's settings as named initial inputs and builds one HBM0OhmJS001Calculation element.
 * It then adds extractor elements that each read one result from that calculation, plus the chart
 * annotations and measurement-table outputs that show those results. Elements are wired only by
 * binding strings: one element's Output.Binding names a value, and another element's input whose
 * Binding holds the same string consumes it, so every key must match character for character. The
 * ring section turns a fitted polynomial, the Ips time, a derivation offset and two ring peaks
 * into three chart line segments.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using GARDENOR.Framework.Calculation;
using GARDENOR.Framework.Units;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined;
using GARDENOR.Math.Pipelined.Elements.Arithmetic;
using GARDENOR.Math.Pipelined.Elements.DataPoint;
using GARDENOR.WaveAppraise.Model;
using GARDENOR.WaveAppraise.Settings;
using log4net;
using LineSegment = GARDENOR.Math.DataTypes.LineSegment;

namespace GARDENOR.WaveAppraise.Calculation.HBM0OhmJS001
{
    /// <summary>
    /// Three of the four overrides start from the base result and extend it, so base entries come
    /// first. GetKeyAndTextValuesToCheck builds a fresh list instead and includes nothing from the
    /// base.
    /// </summary>
    public class HBM0OhmJS001CalculationManager : WaveAppraiseCalculationManager
    {
        #region Constants

        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Keys used in more than one place. The same string can be an initial-input name, a
        /// calculation input binding and an extractor output binding at once. Editing a constant
        /// updates every use together, whereas the inline literals elsewhere in the class have to
        /// be kept in step by hand.
        /// </summary>
        private const string PeakCurrentDerivationOffsetTimeKey = "Peak Current Derivation Offset Time";
        private const string CompensateForNoiseKey = "Compensate For Noise";
        private const string CompensateForNoiseCutoffTimeKey = "Compensate For Noise Cutoff Time";
        private const string FindDoublePeakKey = "Find Double Peak";
        private const string DoublePeakPercentIncreaseKey = "Double Peak Percent Increase";
        private const string DoublePeakLowerPercentCutoffKey = "Double Peak Lower Percent Cutoff";
        /// <summary>
        /// The Ips keys name the extractor outputs built in GenerateIpsPipelineElements.
        /// IpsDataPointKey is also read back in GenerateRingPipelineElements to obtain the Ips time
        /// that every ring line starts from.
        /// </summary>
        private const string IpsMaxValueKey = "Ips Max Value";
        private const string IpsValueKey = "Ips Value";
        private const string IpsDataPointKey = "Ips DataPoint";
        private const string IpsPassKey = "Ips Pass";
        /// <summary>
        /// The measurement outputs "Ips Min Allowed Signed Output" and "Ips Max Allowed Signed
        /// Output" are these keys with " Output" appended, so renaming a key means renaming the
        /// matching Name in AddIpsMeasurements.
        /// </summary>
        private const string IpsMaxAllowedSignedKey = "Ips Max Allowed Signed";
        private const string IpsMinAllowedSignedKey = "Ips Min Allowed Signed";
        private const string IpsPlusDerivationOffsetTimeKey = "Ips Plus Derivation Offset Time";
        private const string AbsoluteIpsPolynomialKey = "Absolute Ips Polynomial";
        private const string DecayTimePassKey = "Decay Time Pass";
        private const string DecayTimeMaxAllowedKey = "Decay Time Max Allowed";
        private const string DecayTimeMinAllowedKey = "Decay Time Min Allowed";
        /// <summary>
        /// Also reused as the NameAbbreviated of both decay-time annotations, so changing it
        /// changes the label shown for those annotations.
        /// </summary>
        private const string DecayTimeEndDataPointSignedKey = "Decay Time End Data Point Signed";
        private const string DecayTimeValueKey = "Decay Time Value";
        /// <summary>
        /// The three segment keys reappear, with " Output" appended, as the Names of the
        /// line-segment annotations in AddRingWaveformAnnotations.
        /// </summary>
        private const string IpsPolynomialLineSegmentIpsToDerivationOffsetKey = "Ips Polynomial Line Segment Ips to Ips+DerivationOffset";
        private const string IpsPositiveRingLineSegmentIpsToDerivationOffsetKey = "Ips Positive Ring Ips to Ips+DerivationOffset";
        private const string IpsNegativeRingLineSegmentIpsToDerivationOffsetKey = "Ips Negative Ring Ips to Ips+DerivationOffset";
        private const string TotalRingPercentValueKey = "Total Ring Percent Value";
        /// <summary>
        /// The pass key also appears in GetKeyAndTextValuesToCheck, paired with the "Ring % (Ir)"
        /// label.
        /// </summary>
        private const string TotalRingPercentPassKey = "Total Ring Percent Pass";
        private const string TotalRingPercentMaxAllowedKey = "Total Ring Percent Max Allowed";
        #endregion

        /// <summary>
        /// Fixes the waveform type to HBM and hands both settings objects to the base. The typed
        /// properties below read the base's StandardSettings and DisplaySettings back as these
        /// concrete types.
        /// </summary>
        public HBM0OhmJS001CalculationManager
            (
                HBM0OhmJS001Standard hbmStandardSettings, 
                HBMDisplay hbmDisplaySettings
             ) 
            : base(WaveformType.HBM, hbmStandardSettings, hbmDisplaySettings)
        {
        }

        /// <summary>
        /// Uses an as-cast, so it yields null when StandardSettings is not an HBM0OhmJS001Standard.
        /// GeneratePipelineElements checks for null before reading it, while
        /// GenerateImportedWaveformInitialInputs needs it to be non-null.
        /// </summary>
        private HBM0OhmJS001Standard HBMStandardSettings
        {
            get { return StandardSettings as HBM0OhmJS001Standard; }
        }

        /// <summary>
        /// Same as-cast pattern. GeneratePipelineBucketGroups reads the chart time limits through
        /// this property, so it needs DisplaySettings to be an HBMDisplay.
        /// </summary>
        private HBMDisplay HBMDisplaySettings
        {
            get { return DisplaySettings as HBMDisplay; }
        }

        /// <summary>
        /// The settings keys added here are the same strings the calculation element's inputs are
        /// bound to in GeneratePipelineElements, and that shared key is how each setting reaches
        /// HBM0OhmJS001Calculation. PeakCurrentDerivationOffsetTimeKey is read a second time by the
        /// Add element in the ring section.
        /// </summary>
        internal override IEnumerable<KeyValuePair<string, object>> GenerateImportedWaveformInitialInputs(
            ImportedWaveform importedWaveform)
        {
            // The collection initializer calls Add on a list already filled from the base, so the
            // base inputs stay first and these follow in written order. A key present in both
            // would appear twice, because List keeps duplicates.
            var inputList = new List<KeyValuePair<string, object>>(base.GenerateImportedWaveformInitialInputs(importedWaveform))
            {
                new KeyValuePair<string, object>("Rise Time Start Threshold Percent", HBMStandardSettings.RiseTimeStartThresholdPercent),
                new KeyValuePair<string, object>("Rise Time End Threshold Percent", HBMStandardSettings.RiseTimeStopThresholdPercent),
                new KeyValuePair<string, object>("Zero Offset Cutoff Time", HBMStandardSettings.ZeroOffsetCutoffTime),
                new KeyValuePair<string, object>("Standard", "HBM 0-Ohm JS-001"),
                new KeyValuePair<string, object>(PeakCurrentDerivationOffsetTimeKey, HBMStandardSettings.PeakCurrentDerivationOffsetTime),
                new KeyValuePair<string, object>(CompensateForNoiseKey, HBMStandardSettings.CompensateForNoise),
                new KeyValuePair<string, object>(CompensateForNoiseCutoffTimeKey, HBMStandardSettings.CompensateForNoiseCutoffTime),
                new KeyValuePair<string, object>(FindDoublePeakKey, HBMStandardSettings.FindDoublePeak),
                new KeyValuePair<string, object>(DoublePeakPercentIncreaseKey, HBMStandardSettings.DoublePeakPercentIncrease),
                new KeyValuePair<string, object>(DoublePeakLowerPercentCutoffKey, HBMStandardSettings.DoublePeakLowerPercentCutoff),
            };
            return inputList;
        }

        /// <summary>
        /// Pairs each pass-flag key with its display label. The four keys are exactly the output
        /// bindings of the IsPassing extractors for Ips, rise time, decay time and total ring, so
        /// renaming one of those extractor keys requires the same change here.
        /// </summary>
        protected override IEnumerable<System.Tuple<string, string>> GetKeyAndTextValuesToCheck()
        {
            var tupleList = new List<System.Tuple<string, string>>()
            {
                new System.Tuple<string, string>(IpsPassKey, "Peak Current (Ips)"),
                new System.Tuple<string, string>("Rise Time Pass", "Rise Time (Tr)"),
                new System.Tuple<string, string>(DecayTimePassKey, "Decay Time (Td)"),
                new System.Tuple<string, string>(TotalRingPercentPassKey, "Ring % (Ir)")
            };

            return tupleList;
        }

        /// <summary>
        /// Finds the waveform, measurements and properties buckets by their names and pins the
        /// chart's time axis to the display settings. It then fills the three buckets. Each lookup
        /// uses First, which throws InvalidOperationException when no group or bucket has the
        /// expected name.
        /// </summary>
        protected override IEnumerable<BucketGroup> GeneratePipelineBucketGroups()
        {
            // This empty context is passed to every annotation and output added below, so all of
            // them share one ContextName.
            var context = string.Empty;
            var bucketGroupList = new List<BucketGroup>(base.GeneratePipelineBucketGroups());

            var waveformBucketGroup = bucketGroupList.First(bg => bg.Name == "Waveform Group");
            // Takes the first bucket whose name starts with "HBM". If that bucket is not a
            // WaveformBucket, the as-cast gives null and the axis assignments below throw
            // NullReferenceException.
            var waveformBucket = waveformBucketGroup.Buckets.First(b => b.Name.StartsWith("HBM")) as WaveformBucket;
            // Both ends of the primary x-axis come from HBMDisplaySettings rather than from the
            // waveform data.
            waveformBucket.PrimaryXAxis.EnforcedMinimumValue = HBMDisplaySettings.ChartMinimumTime;
            waveformBucket.PrimaryXAxis.EnforcedMaximumValue = HBMDisplaySettings.ChartMaximumTime;

            var measurementsBucketGroup = bucketGroupList.First(bg => bg.Name == "Measurements Group");
            var measurementsBucket = measurementsBucketGroup.Buckets.First(b => b.Name == "MEASUREMENTS");

            var propertiesBucketGroup = bucketGroupList.First(bg => bg.Name == "Properties Group");
            var propertiesBucket = propertiesBucketGroup.Buckets.First(b => b.Name == "PROPERTIES");

            // Adds the annotations and table outputs for all four measurements, plus the
            // probe-type property, to the three buckets found above.
            PopulateWaveformAndMeasurementBuckets(waveformBucket, measurementsBucket, propertiesBucket, context);

            return bucketGroupList;
        }

        /// <summary>
        /// Builds the pipeline in this order: the base elements, then the single
        /// HBM0OhmJS001Calculation, then the Ips, rise-time, decay-time and ring extractor groups.
        /// Every extractor reads the calculation through the "HBM0OhmJS001Calculation" key.
        /// </summary>
        protected override IEnumerable<Element> GeneratePipelineElements()
        {
            var elementList = new List<Element>(base.GeneratePipelineElements());
            bool compensateForNoise = true;

            if (HBMStandardSettings != null)
            {
                compensateForNoise = HBMStandardSettings.CompensateForNoise;
            }

            // The settings inputs below are bound to the same keys that
            // GenerateImportedWaveformInitialInputs adds. "Current Through DUT" and "Signed
            // Voltage" are keys this class never produces itself.
            HBM0OhmJS001Calculation hbmCalculation = new HBM0OhmJS001Calculation();

            // This must stay identical to the literal that ExtractHBM0OhmJS001StandardProperty
            // binds every extractor's "hbm0OhmJS001Standard" input to. If the two differ, the
            // extractors are not bound to this calculation's output.
            hbmCalculation.Output.Binding = "HBM0OhmJS001Calculation";
            // The strings passed to FindInput are input names on HBM0OhmJS001Calculation, while
            // the values assigned to Binding are pipeline keys; the two must not be confused when
            // editing.
            hbmCalculation.FindInput("compensateForNoise").Binding = CompensateForNoiseKey;
            hbmCalculation.FindInput("compensateForNoiseCutoffTime").Binding = CompensateForNoiseCutoffTimeKey;
            hbmCalculation.FindInput("peakCurrentDerivationOffsetTime").Binding = PeakCurrentDerivationOffsetTimeKey;
            hbmCalculation.FindInput("findDoublePeak").Binding = FindDoublePeakKey;
            hbmCalculation.FindInput("doublePeakPercentIncrease").Binding = DoublePeakPercentIncreaseKey;
            hbmCalculation.FindInput("doublePeakLowerPercentCutoff").Binding = DoublePeakLowerPercentCutoffKey;
            hbmCalculation.FindInput("waveform").Binding = "Current Through DUT";
            hbmCalculation.FindInput("signedVoltage").Binding = "Signed Voltage";
            elementList.Add(hbmCalculation);

            // The ring group reads IpsDataPointKey, which is published by the Ips group, so both
            // groups need to be in the list for the ring values to resolve.
            elementList.AddRange(GenerateIpsPipelineElements());
            elementList.AddRange(GenerateRiseTimePipelineElements());
            elementList.AddRange(GenerateDecayTimeConstantPipelineElements());
            elementList.AddRange(GenerateRingPipelineElements());

            return elementList;
        }

        /// <summary>
        /// Draws one horizontal red line to the point published as "Ips DataPoint Output". That
        /// Name is IpsDataPointKey plus " Output", the pattern followed by every annotation and
        /// table output in this class.
        /// </summary>
        private static void AddIpsWaveformAnnotations(WaveformBucket waveformBucket, string context)
        {
            waveformBucket.AddAnnotation(new HorizontalLineToPointAnnotation()
            {
                Name = "Ips DataPoint Output",
                NameAbbreviated = "Ips",
                StrokeColor = Colors.Red,
                StrokeThickness = 2,
                XAxisRank = AxisRank.First,
                YAxisRank = AxisRank.First,
                ContextName = context
            });
        }

        /// <summary>
        /// Value, pass/fail, min and max all share the label "Peak Current (Ips)" and differ only
        /// by ColumnName. The Ips Max Value output has its own label, "Max Current (Ips Max)", and
        /// only a Value column.
        /// </summary>
        private static void AddIpsMeasurements(Bucket measurementsBucket, string context)
        {
            measurementsBucket.AddOutput(new GARDENOR.Framework.Calculation.OutputParameters()
            {
                Name = "Ips Value Output",
                NameAbbreviated = "Peak Current (Ips)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = SIUnitType.Ampere,
                ColumnName = "Value"
            });

            measurementsBucket.AddOutput(new GARDENOR.Framework.Calculation.OutputParameters()
            {
                Name = "Ips Pass Output",
                NameAbbreviated = "Peak Current (Ips)",
                OutputType = typeof(bool).AssemblyQualifiedName,
                BooleanFormat = BooleanFormat.PassFail,
                ContextName = context,
                ColumnName = "Pass?"
            });

            measurementsBucket.AddOutput(new GARDENOR.Framework.Calculation.OutputParameters()
            {
                Name = "Ips Min Allowed Signed Output",
                NameAbbreviated = "Peak Current (Ips)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = SIUnitType.Ampere,
                ColumnName = "Min"
            });

            measurementsBucket.AddOutput(new GARDENOR.Framework.Calculation.OutputParameters()
            {
                Name = "Ips Max Allowed Signed Output",
                NameAbbreviated = "Peak Current (Ips)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = SIUnitType.Ampere,
                ColumnName = "Max"
            });

            measurementsBucket.AddOutput(new GARDENOR.Framework.Calculation.OutputParameters()
            {
                Name = "Ips Max Value Output",
                NameAbbreviated = "Max Current (Ips Max)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = SIUnitType.Ampere,
                ColumnName = "Value"
            });
        }

        /// <summary>
        /// Each rise-time point gets both a vertical and a horizontal annotation under the same
        /// Name, so both lines are drawn from one data point output.
        /// </summary>
        private static void AddRiseTimeWaveformAnnotations(WaveformBucket waveformBucket, string context)
        {
            waveformBucket.AddAnnotation(new VerticalLineToPointAnnotation()
            {
                Name = "Rise Time Start Data Point Output",
                NameAbbreviated = "Rise Time Start Data Point",
                StrokeColor = Colors.Red,
                StrokeThickness = 2,
                XAxisRank = AxisRank.First,
                YAxisRank = AxisRank.First,
                ContextName = context
            });

            waveformBucket.AddAnnotation(new HorizontalLineToPointAnnotation()
            {
                Name = "Rise Time Start Data Point Output",
                NameAbbreviated = "Rise Time Start Data Point",
                StrokeColor = Colors.Red,
                StrokeThickness = 2,
                XAxisRank = AxisRank.First,
                YAxisRank = AxisRank.First,
                ContextName = context
            });

            waveformBucket.AddAnnotation(new VerticalLineToPointAnnotation()
            {
                Name = "Rise Time End Data Point Output",
                NameAbbreviated = "Rise Time End Data Point",
                StrokeColor = Colors.Red,
                StrokeThickness = 2,
                XAxisRank = AxisRank.First,
                YAxisRank = AxisRank.First,
                ContextName = context
            });

            waveformBucket.AddAnnotation(new HorizontalLineToPointAnnotation()
            {
                Name = "Rise Time End Data Point Output",
                NameAbbreviated = "Rise Time End Data Point",
                StrokeColor = Colors.Red,
                StrokeThickness = 2,
                XAxisRank = AxisRank.First,
                YAxisRank = AxisRank.First,
                ContextName = context
            });
        }

        /// <summary>
        /// The Names here are the inline keys "Rise Time Value", "Rise Time Pass", "Rise Time Min"
        /// and "Rise Time Max" with " Output" appended. Those keys are literals in
        /// GenerateRiseTimePipelineElements, and "Rise Time Pass" is also repeated in
        /// GetKeyAndTextValuesToCheck.
        /// </summary>
        private static void AddRiseTimeMeasurements(Bucket measurementsBucket, string context)
        {
            measurementsBucket.AddOutput(new GARDENOR.Framework.Calculation.OutputParameters()
            {
                Name = "Rise Time Value Output",
                NameAbbreviated = "Rise Time (Tr)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = SIUnitType.Second,
                ColumnName = "Value"
            });

            measurementsBucket.AddOutput(new GARDENOR.Framework.Calculation.OutputParameters()
            {
                Name = "Rise Time Pass Output",
                NameAbbreviated = "Rise Time (Tr)",
                OutputType = typeof(bool).AssemblyQualifiedName,
                BooleanFormat = BooleanFormat.PassFail,
                ContextName = context,
                ColumnName = "Pass?"
            });

            measurementsBucket.AddOutput(new GARDENOR.Framework.Calculation.OutputParameters()
            {
                Name = "Rise Time Min Output",
                NameAbbreviated = "Rise Time (Tr)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = SIUnitType.Second,
                ColumnName = "Min"
            });

            measurementsBucket.AddOutput(new GARDENOR.Framework.Calculation.OutputParameters()
            {
                Name = "Rise Time Max Output",
                NameAbbreviated = "Rise Time (Tr)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = SIUnitType.Second,
                ColumnName = "Max"
            });
        }

        /// <summary>
        /// As with rise time, a vertical and a horizontal annotation share one Name so they mark
        /// the same decay end point. Unlike rise time, only an end point is drawn; there is no
        /// start point.
        /// </summary>
        private static void AddDecayTimeWaveformAnnotations(WaveformBucket waveformBucket, string context)
        {
            waveformBucket.AddAnnotation(new VerticalLineToPointAnnotation()
            {
                Name = "Decay Time End Data Point Signed Output",
                NameAbbreviated = DecayTimeEndDataPointSignedKey,
                StrokeColor = Colors.Red,
                StrokeThickness = 2,
                XAxisRank = AxisRank.First,
                YAxisRank = AxisRank.First,
                ContextName = context
            });

            waveformBucket.AddAnnotation(new HorizontalLineToPointAnnotation()
            {
                Name = "Decay Time End Data Point Signed Output",
                NameAbbreviated = DecayTimeEndDataPointSignedKey,
                StrokeColor = Colors.Red,
                StrokeThickness = 2,
                XAxisRank = AxisRank.First,
                YAxisRank = AxisRank.First,
                ContextName = context
            });
        }

        /// <summary>
        /// Follows the same four-column layout as the Ips and rise-time rows: Value, Pass?, Min and
        /// Max under one label.
        /// </summary>
        private static void AddDecayTimeMeasurements(Bucket measurementsBucket, string context)
        {
            measurementsBucket.AddOutput(new GARDENOR.Framework.Calculation.OutputParameters()
            {
                Name = "Decay Time Value Output",
                NameAbbreviated = "Decay Time (Td)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = SIUnitType.Second,
                ColumnName = "Value"
            });

            measurementsBucket.AddOutput(new GARDENOR.Framework.Calculation.OutputParameters()
            {
                Name = "Decay Time Pass Output",
                NameAbbreviated = "Decay Time (Td)",
                OutputType = typeof(bool).AssemblyQualifiedName,
                BooleanFormat = BooleanFormat.PassFail,
                ContextName = context,
                ColumnName = "Pass?"
            });

            measurementsBucket.AddOutput(new GARDENOR.Framework.Calculation.OutputParameters()
            {
                Name = "Decay Time Min Allowed Output",
                NameAbbreviated = "Decay Time (Td)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = SIUnitType.Second,
                ColumnName = "Min"
            });

            measurementsBucket.AddOutput(new GARDENOR.Framework.Calculation.OutputParameters()
            {
                Name = "Decay Time Max Allowed Output",
                NameAbbreviated = "Decay Time (Td)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = SIUnitType.Second,
                ColumnName = "Max"
            });
        }

        /// <summary>
        /// The fit segment is green at thickness 2, and both ring segments are red at thickness 1.
        /// Each Name is one of the three segment key constants plus " Output".
        /// </summary>
        private static void AddRingWaveformAnnotations(WaveformBucket waveformBucket, string context)
        {
            waveformBucket.AddAnnotation(new LineSegmentAnnotation()
            {
                Name = "Ips Polynomial Line Segment Ips to Ips+DerivationOffset Output",
                NameAbbreviated = "Ips (Least Squares Fit)",
                StrokeColor = Colors.Green,
                StrokeThickness = 2,
                XAxisRank = AxisRank.First,
                YAxisRank = AxisRank.First,
                ContextName = context
            });

            waveformBucket.AddAnnotation(new LineSegmentAnnotation()
            {
                Name = "Ips Positive Ring Ips to Ips+DerivationOffset Output",
                NameAbbreviated = "Positive Ring (Ring1)",
                StrokeColor = Colors.Red,
                StrokeThickness = 1,
                XAxisRank = AxisRank.First,
                YAxisRank = AxisRank.First,
                ContextName = context
            });

            waveformBucket.AddAnnotation(new LineSegmentAnnotation()
            {
                Name = "Ips Negative Ring Ips to Ips+DerivationOffset Output",
                NameAbbreviated = "Negative Ring (Ring2)",
                StrokeColor = Colors.Red,
                StrokeThickness = 1,
                XAxisRank = AxisRank.First,
                YAxisRank = AxisRank.First,
                ContextName = context
            });
        }

        /// <summary>
        /// Only Value, Pass? and Max columns exist for the ring row, because no minimum is
        /// extracted.
        /// </summary>
        private static void AddRingMeasurements(Bucket measurementsBucket, string context)
        {
            measurementsBucket.AddOutput(new GARDENOR.Framework.Calculation.OutputParameters()
            {
                Name = "Total Ring Percent Value Output",
                NameAbbreviated = "Ring % (Ir)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = SIUnitType.Percent,
                ColumnName = "Value",
                NumberFormat = "P1"
            });

            measurementsBucket.AddOutput(new GARDENOR.Framework.Calculation.OutputParameters()
            {
                Name = "Total Ring Percent Pass Output",
                NameAbbreviated = "Ring % (Ir)",
                OutputType = typeof(bool).AssemblyQualifiedName,
                BooleanFormat = BooleanFormat.PassFail,
                ContextName = context,
                ColumnName = "Pass?"
            });

            measurementsBucket.AddOutput(new GARDENOR.Framework.Calculation.OutputParameters()
            {
                Name = "Total Ring Percent Max Allowed Output",
                NameAbbreviated = "Ring % (Ir)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = SIUnitType.Percent,
                ColumnName = "Max",
                NumberFormat = "P1"
            });
        }

        /// <summary>
        /// Builds six extractor-and-output pairs, one per Ips field, all reading the single
        /// calculation result. The generic argument sets each output element's type: DataPoint for
        /// the peak point, bool for the pass flag and double for the rest.
        /// </summary>
        private static IEnumerable<Element> GenerateIpsPipelineElements()
        {
            var elementList = new List<Element>();

            elementList.AddRange(
                ExtractHBM0OhmJS001StandardPropertyAndOutputIt<double>(new HBM0OhmJS001IpsMaxValue(), IpsMaxValueKey));

            elementList.AddRange(
                ExtractHBM0OhmJS001StandardPropertyAndOutputIt<double>(new HBM0OhmJS001PeakCurrentValue(), IpsValueKey));

            elementList.AddRange(
                ExtractHBM0OhmJS001StandardPropertyAndOutputIt<DataPoint>(new HBM0OhmJS001PeakCurrentDataPoint(), IpsDataPointKey));

            elementList.AddRange(
                ExtractHBM0OhmJS001StandardPropertyAndOutputIt<double>(new HBM0OhmJS001PeakCurrentAllowedMinimum(), IpsMinAllowedSignedKey));

            elementList.AddRange(
                ExtractHBM0OhmJS001StandardPropertyAndOutputIt<double>(new HBM0OhmJS001PeakCurrentAllowedMaximum(), IpsMaxAllowedSignedKey));

            elementList.AddRange(
                ExtractHBM0OhmJS001StandardPropertyAndOutputIt<bool>(new HBM0OhmJS001PeakCurrentIsPassing(), IpsPassKey));

            return elementList;
        }

        /// <summary>
        /// The keys here are inline literals rather than constants. Each must match the Name of its
        /// annotation or table output minus " Output", and the pass key must match the entry in
        /// GetKeyAndTextValuesToCheck.
        /// </summary>
        private static IEnumerable<Element> GenerateRiseTimePipelineElements()
        {
            var elementList = new List<Element>();

            // The end point is extracted before the start point; each reaches the chart through
            // two annotations added in AddRiseTimeWaveformAnnotations.
            elementList.AddRange(ExtractHBM0OhmJS001StandardPropertyAndOutputIt<DataPoint>(new HBM0OhmJS001RiseTimeEndDataPoint(),
                "Rise Time End Data Point"));
                
            elementList.AddRange(ExtractHBM0OhmJS001StandardPropertyAndOutputIt<DataPoint>(new HBM0OhmJS001RiseTimeStartDataPoint(),
                "Rise Time Start Data Point"));

            elementList.AddRange(ExtractHBM0OhmJS001StandardPropertyAndOutputIt<double>(new HBM0OhmJS001RiseTimeValue(),
                "Rise Time Value"));

            elementList.AddRange(ExtractHBM0OhmJS001StandardPropertyAndOutputIt<double>(new HBM0OhmJS001RiseTimeAllowedMinimum(),
                "Rise Time Min"));

            elementList.AddRange(ExtractHBM0OhmJS001StandardPropertyAndOutputIt<double>(new HBM0OhmJS001RiseTimeAllowedMaximum(),
                "Rise Time Max"));

            elementList.AddRange(ExtractHBM0OhmJS001StandardPropertyAndOutputIt<bool>(new HBM0OhmJS001RiseTimeIsPassing(),
                "Rise Time Pass"));

            return elementList;
        }

        /// <summary>
        /// Five pairs: the signed end point as DataPoint, then value, minimum, maximum and pass
        /// flag. Their keys are the Decay constants, which the table outputs and annotations also
        /// use.
        /// </summary>
        private static IEnumerable<Element> GenerateDecayTimeConstantPipelineElements()
        {
            var elementList = new List<Element>();

            elementList.AddRange(ExtractHBM0OhmJS001StandardPropertyAndOutputIt<DataPoint>(new HBM0OhmJS001DecayTimeEndDataPoint(),
                DecayTimeEndDataPointSignedKey));

            elementList.AddRange(ExtractHBM0OhmJS001StandardPropertyAndOutputIt<double>(new HBM0OhmJS001DecayTimeValue(),
                DecayTimeValueKey));

            elementList.AddRange(ExtractHBM0OhmJS001StandardPropertyAndOutputIt<double>(new HBM0OhmJS001DecayTimeAllowedMinimum(),
                DecayTimeMinAllowedKey));

            elementList.AddRange(ExtractHBM0OhmJS001StandardPropertyAndOutputIt<double>(new HBM0OhmJS001DecayTimeAllowedMaximum(),
                DecayTimeMaxAllowedKey));

            elementList.AddRange(ExtractHBM0OhmJS001StandardPropertyAndOutputIt<bool>(new HBM0OhmJS001DecayTimeIsPassing(),
                DecayTimePassKey));

            return elementList;
        }

        /// <summary>
        /// Builds three segments that span from the Ips time to the Ips time plus the derivation
        /// offset. They are the fit itself, the fit raised by the positive ring's distance from the
        /// fit, and the fit lowered by the negative ring's distance. Intermediate values get keys
        /// but no output elements, so only the ring percentages and the three segments are
        /// published.
        /// </summary>
        private static IEnumerable<Element> GenerateRingPipelineElements()
        {
            var elementList = new List<Element>();

            // The absolute polynomial is extracted without an output element, so it feeds later
            // evaluations but never appears in the table.
            var ipsPolynomialAbsoluteElement = ExtractHBM0OhmJS001StandardProperty(new HBM0OhmJS001AbsoluteIpsPolynomial(), 
                AbsoluteIpsPolynomialKey);
            elementList.Add(ipsPolynomialAbsoluteElement);

            // The lines start at the time of the Ips point, where the verifier's fit window starts.
            var ipsTimeElement = new DataPointXValue();
            ipsTimeElement.Output.Binding = "Ips Time";
            ipsTimeElement.FindInput("point").Binding = IpsDataPointKey;
            elementList.Add(ipsTimeElement);

            // The right end of the ring lines is the Ips time plus the configured
            // derivation offset. For example, a peak at 8 ns with a 2 ns offset gives 10 ns.
            // PeakCurrentDerivationOffsetTimeKey is the same key fed in as an initial input, so
            // both sides must keep the identical string.
            var ipsPlusDerivationOffsetTimeElement = new Add();
            ipsPlusDerivationOffsetTimeElement.Output.Binding = IpsPlusDerivationOffsetTimeKey;
            ipsPlusDerivationOffsetTimeElement.FindInput("addend1").Binding = ipsTimeElement.Output.Binding;
            ipsPlusDerivationOffsetTimeElement.FindInput("addend2").Binding = PeakCurrentDerivationOffsetTimeKey;
            elementList.Add(ipsPlusDerivationOffsetTimeElement);

            // The ring percentage, its limit and its pass flag come straight from the calculation
            // and do not depend on the segments built below.
            elementList.AddRange(ExtractHBM0OhmJS001StandardPropertyAndOutputIt<double>(new HBM0OhmJS001TotalRingPercentValue(),
                TotalRingPercentValueKey));

            elementList.AddRange(ExtractHBM0OhmJS001StandardPropertyAndOutputIt<double>(new HBM0OhmJS001TotalRingAllowedMaximum(),
                TotalRingPercentMaxAllowedKey));

            elementList.AddRange(ExtractHBM0OhmJS001StandardPropertyAndOutputIt<bool>(new HBM0OhmJS001TotalRingIsPassing(),
                TotalRingPercentPassKey));

            // The ring 1 peak is split into its time and its current. The time is used to evaluate
            // the fit, and the current is used for the subtraction.
            var ring1PeakElement = ExtractHBM0OhmJS001StandardProperty(new HBM0OhmJS001Ring1PeakDataPoint(),
                "Positive Ring Current DataPoint");
            elementList.Add(ring1PeakElement);

            var ring1PeakXElement = new DataPointXValue();
            ring1PeakXElement.Output.Binding = "Positive Ring Current Time";
            ring1PeakXElement.FindInput("point").Binding = ring1PeakElement.Output.Binding;
            elementList.Add(ring1PeakXElement);

            var ring1PeakYElement = new DataPointYValue();
            ring1PeakYElement.Output.Binding = "Positive Ring Current Value";
            ring1PeakYElement.FindInput("point").Binding = ring1PeakElement.Output.Binding;
            elementList.Add(ring1PeakYElement);

            // The fit is evaluated at the ring's own time rather than the Ips time, so the
            // difference measures how far the ring peak sits from the fitted curve at that
            // instant.
            var ring1LeastSquaresFitYElement = new EvaluateFifthDegreePolynomial();
            ring1LeastSquaresFitYElement.Output.Binding = "Positive Ring Current Least Squares Fit Value";
            ring1LeastSquaresFitYElement.FindInput("value").Binding = ring1PeakXElement.Output.Binding;
            ring1LeastSquaresFitYElement.FindInput("fifthDegreePolynomial").Binding = ipsPolynomialAbsoluteElement.Output.Binding;
            elementList.Add(ring1LeastSquaresFitYElement);

            // Difference equals ring current minus fitted current. For example, a 1.50 A peak
            // against a 1.40 A fit gives 0.10 A.
            var ring1DifferenceElement = new Subtract();
            ring1DifferenceElement.Output.Binding = "Positive Ring Current Difference";
            ring1DifferenceElement.FindInput("minuend").Binding = ring1PeakYElement.Output.Binding;
            ring1DifferenceElement.FindInput("subtrahend").Binding = ring1LeastSquaresFitYElement.Output.Binding;
            elementList.Add(ring1DifferenceElement);

            // Taking the absolute value turns the offset into a non-negative distance, whichever
            // side of the fit the peak lies on.
            var ring1DifferenceAbsoluteElement = new AbsoluteValue();
            ring1DifferenceAbsoluteElement.Output.Binding = "Positive Ring Current Difference Absolute";
            ring1DifferenceAbsoluteElement.FindInput("value").Binding = ring1DifferenceElement.Output.Binding;
            elementList.Add(ring1DifferenceAbsoluteElement);

            // Ring 2 repeats the ring 1 chain under its own keys. For example, a 1.20 A peak
            // against a 1.35 A fit gives −0.15 A, which becomes 0.15 A after the absolute value.
            var ring2PeakElement = ExtractHBM0OhmJS001StandardProperty(new HBM0OhmJS001Ring2PeakDataPoint(),
                "Negative Ring Current DataPoint");
            elementList.Add(ring2PeakElement);

            var ring2PeakXElement = new DataPointXValue();
            ring2PeakXElement.Output.Binding = "Negative Ring Current Time";
            ring2PeakXElement.FindInput("point").Binding = ring2PeakElement.Output.Binding;
            elementList.Add(ring2PeakXElement);

            var ring2PeakYElement = new DataPointYValue();
            ring2PeakYElement.Output.Binding = "Negative Ring Current Value";
            ring2PeakYElement.FindInput("point").Binding = ring2PeakElement.Output.Binding;
            elementList.Add(ring2PeakYElement);

            var ring2LeastSquaresFitYElement = new EvaluateFifthDegreePolynomial();
            ring2LeastSquaresFitYElement.Output.Binding = "Negative Ring Current Least Squares Fit Value";
            ring2LeastSquaresFitYElement.FindInput("value").Binding = ring2PeakXElement.Output.Binding;
            ring2LeastSquaresFitYElement.FindInput("fifthDegreePolynomial").Binding = ipsPolynomialAbsoluteElement.Output.Binding;
            elementList.Add(ring2LeastSquaresFitYElement);

            var ring2DifferenceElement = new Subtract();
            ring2DifferenceElement.Output.Binding = "Negative Ring Current Difference";
            ring2DifferenceElement.FindInput("minuend").Binding = ring2PeakYElement.Output.Binding;
            ring2DifferenceElement.FindInput("subtrahend").Binding = ring2LeastSquaresFitYElement.Output.Binding;
            elementList.Add(ring2DifferenceElement);

            var ring2DifferenceAbsoluteElement = new AbsoluteValue();
            ring2DifferenceAbsoluteElement.Output.Binding = "Negative Ring Current Difference Absolute";
            ring2DifferenceAbsoluteElement.FindInput("value").Binding = ring2DifferenceElement.Output.Binding;
            elementList.Add(ring2DifferenceAbsoluteElement);

            // The absolute fitted polynomial is evaluated at the peak (Ips) time, so the left end of the
            // fitted line and of both ring lines sits there. The right end sits at the
            // derivation-offset time from ipsPlusDerivationOffsetTimeElement. All three line
            // segments share these two abscissas, so they stay parallel on the chart.
            var ipsLSFitValueElement = new EvaluateFifthDegreePolynomial();
            ipsLSFitValueElement.Output.Binding = "Ips Time Least Squares Fit Value";
            ipsLSFitValueElement.FindInput("value").Binding = ipsTimeElement.Output.Binding;
            // Binds the polynomial through the AbsoluteIpsPolynomialKey literal rather than
            // ipsPolynomialAbsoluteElement.Output.Binding; both hold the same string.
            ipsLSFitValueElement.FindInput("fifthDegreePolynomial").Binding = AbsoluteIpsPolynomialKey;
            elementList.Add(ipsLSFitValueElement);

            // Pairs the Ips time with the fitted value to form the fit segment's left endpoint,
            // still in absolute terms.
            var ipsDataPointAbsoluteElement = new CreateDataPoint();
            ipsDataPointAbsoluteElement.Output.Binding = "Ips Least Squares Fit DataPoint Absolute";
            ipsDataPointAbsoluteElement.FindInput("abscissaValue").Binding = ipsTimeElement.Output.Binding;
            ipsDataPointAbsoluteElement.FindInput("ordinateValue").Binding = ipsLSFitValueElement.Output.Binding;
            elementList.Add(ipsDataPointAbsoluteElement);

            // Every absolute endpoint in this method goes through the same vertical scaling by
            // "Polarity Multiplier" before becoming a segment end. That key is not produced in
            // this class.
            var ipsDataPointSignedElement = new ScaleVertically();
            ipsDataPointSignedElement.Output.Binding = "Ips Least Squares Fit DataPoint Signed";
            ipsDataPointSignedElement.FindInput("input").Binding = ipsDataPointAbsoluteElement.Output.Binding;
            ipsDataPointSignedElement.FindInput("scaleFactor").Binding = "Polarity Multiplier";
            elementList.Add(ipsDataPointSignedElement);

            // The right endpoint uses the Ips-plus-offset time from the Add element. With a peak
            // at 8 ns and a 2 ns offset, the fit is evaluated at 10 ns.
            var ipsPlusDerivationOffsetTimeLSFitValueElement = new EvaluateFifthDegreePolynomial();
            ipsPlusDerivationOffsetTimeLSFitValueElement.Output.Binding = "Ips+DerivationOffset Time Least Squares Fit Value";
            ipsPlusDerivationOffsetTimeLSFitValueElement.FindInput("value").Binding = ipsPlusDerivationOffsetTimeElement.Output.Binding;
            ipsPlusDerivationOffsetTimeLSFitValueElement.FindInput("fifthDegreePolynomial").Binding = AbsoluteIpsPolynomialKey;
            elementList.Add(ipsPlusDerivationOffsetTimeLSFitValueElement);

            var ipsPlusDerivationOffsetTimeDataPointAbsoluteElement = new CreateDataPoint();
            ipsPlusDerivationOffsetTimeDataPointAbsoluteElement.Output.Binding = "Ips+DerivationOffset Least Squares Fit DataPoint Absolute";
            ipsPlusDerivationOffsetTimeDataPointAbsoluteElement.FindInput("abscissaValue").Binding = ipsPlusDerivationOffsetTimeElement.Output.Binding;
            ipsPlusDerivationOffsetTimeDataPointAbsoluteElement.FindInput("ordinateValue").Binding = ipsPlusDerivationOffsetTimeLSFitValueElement.Output.Binding;
            elementList.Add(ipsPlusDerivationOffsetTimeDataPointAbsoluteElement);

            var ipsPlusDerivationOffsetTimeDataPointSignedElement = new ScaleVertically();
            ipsPlusDerivationOffsetTimeDataPointSignedElement.Output.Binding = "Ips+DerivationOffset Least Squares Fit DataPoint Signed";
            ipsPlusDerivationOffsetTimeDataPointSignedElement.FindInput("input").Binding = ipsPlusDerivationOffsetTimeDataPointAbsoluteElement.Output.Binding;
            ipsPlusDerivationOffsetTimeDataPointSignedElement.FindInput("scaleFactor").Binding = "Polarity Multiplier";
            elementList.Add(ipsPlusDerivationOffsetTimeDataPointSignedElement);

            // Joins the two signed fit points into one segment. The output element added next
            // publishes it for the green annotation.
            var lineSegmentElement = new CreateLineSegment();
            lineSegmentElement.Output.Binding = 
                IpsPolynomialLineSegmentIpsToDerivationOffsetKey;

            lineSegmentElement.FindInput("dataPoint1").Binding = 
                ipsDataPointSignedElement.Output.Binding;

            lineSegmentElement.FindInput("dataPoint2").Binding = 
                ipsPlusDerivationOffsetTimeDataPointSignedElement.Output.Binding;

            elementList.Add(lineSegmentElement);
            // LineSegment here is the alias for GARDENOR.Math.DataTypes.LineSegment, not the
            // System.Windows.Media type of the same name.
            elementList.Add(lineSegmentElement.CreateOutputElement<LineSegment>());

            // The positive ring's left value is the fit at the Ips time plus the ring 1 distance.
            // A 1.30 A fit and a 0.10 A distance give 1.40 A.
            var positiveRingIpsTimeElement = new Add();
            positiveRingIpsTimeElement.Output.Binding = "Ips Time Positive Ring Value";
            positiveRingIpsTimeElement.FindInput("addend1").Binding = ipsLSFitValueElement.Output.Binding;
            positiveRingIpsTimeElement.FindInput("addend2").Binding = ring1DifferenceAbsoluteElement.Output.Binding;
            elementList.Add(positiveRingIpsTimeElement);

            var positiveRingIpsTimeDataPointAbsoluteElement = new CreateDataPoint();
            positiveRingIpsTimeDataPointAbsoluteElement.Output.Binding = "Ips Time Positive Ring DataPoint Absolute";
            positiveRingIpsTimeDataPointAbsoluteElement.FindInput("abscissaValue").Binding = ipsTimeElement.Output.Binding;
            positiveRingIpsTimeDataPointAbsoluteElement.FindInput("ordinateValue").Binding = positiveRingIpsTimeElement.Output.Binding;
            elementList.Add(positiveRingIpsTimeDataPointAbsoluteElement);

            var positiveRingIpsTimeDataPointSignedElement = new ScaleVertically();
            positiveRingIpsTimeDataPointSignedElement.Output.Binding = "Ips Time Positive Ring DataPoint Signed";
            positiveRingIpsTimeDataPointSignedElement.FindInput("input").Binding = positiveRingIpsTimeDataPointAbsoluteElement.Output.Binding;
            positiveRingIpsTimeDataPointSignedElement.FindInput("scaleFactor").Binding = "Polarity Multiplier";
            elementList.Add(positiveRingIpsTimeDataPointSignedElement);

            // The same ring 1 distance is added to the fit at the offset time, so both ends of
            // this line sit the same amount above the fit.
            var positiveRingIpsPlusDerivationOffsetTimeElement = new Add();
            positiveRingIpsPlusDerivationOffsetTimeElement.Output.Binding = "Ips+DerivationOffset Time Positive Ring Value";
            positiveRingIpsPlusDerivationOffsetTimeElement.FindInput("addend1").Binding = ipsPlusDerivationOffsetTimeLSFitValueElement.Output.Binding;
            positiveRingIpsPlusDerivationOffsetTimeElement.FindInput("addend2").Binding = ring1DifferenceAbsoluteElement.Output.Binding;
            elementList.Add(positiveRingIpsPlusDerivationOffsetTimeElement);

            var positiveRingIpsPlusDerivationOffsetTimeDataPointAbsoluteElement = new CreateDataPoint();
            positiveRingIpsPlusDerivationOffsetTimeDataPointAbsoluteElement.Output.Binding = "Ips+DerivationOffset Time Positive Ring DataPoint Absolute";
            positiveRingIpsPlusDerivationOffsetTimeDataPointAbsoluteElement.FindInput("abscissaValue").Binding = ipsPlusDerivationOffsetTimeElement.Output.Binding;
            positiveRingIpsPlusDerivationOffsetTimeDataPointAbsoluteElement.FindInput("ordinateValue").Binding = positiveRingIpsPlusDerivationOffsetTimeElement.Output.Binding;
            elementList.Add(positiveRingIpsPlusDerivationOffsetTimeDataPointAbsoluteElement);

            var positiveRingIpsPlusDerivationOffsetTimeDataPointSignedElement = new ScaleVertically();
            positiveRingIpsPlusDerivationOffsetTimeDataPointSignedElement.Output.Binding = "Ips+DerivationOffset Time Positive Ring DataPoint Signed";
            positiveRingIpsPlusDerivationOffsetTimeDataPointSignedElement.FindInput("input")
                .Binding = positiveRingIpsPlusDerivationOffsetTimeDataPointAbsoluteElement.Output.Binding;
            positiveRingIpsPlusDerivationOffsetTimeDataPointSignedElement.FindInput("scaleFactor").Binding = "Polarity Multiplier";
            elementList.Add(positiveRingIpsPlusDerivationOffsetTimeDataPointSignedElement);

            // Connects the two signed positive-ring points into the segment drawn under "Positive
            // Ring (Ring1)".
            var ipsTimePositiveLineSegmentIpsToDerivationOffsetElement = new CreateLineSegment();
            ipsTimePositiveLineSegmentIpsToDerivationOffsetElement.Output.Binding = IpsPositiveRingLineSegmentIpsToDerivationOffsetKey;
            ipsTimePositiveLineSegmentIpsToDerivationOffsetElement.FindInput("dataPoint1").Binding = positiveRingIpsTimeDataPointSignedElement.Output.Binding;
            ipsTimePositiveLineSegmentIpsToDerivationOffsetElement.FindInput("dataPoint2").Binding = positiveRingIpsPlusDerivationOffsetTimeDataPointSignedElement.Output.Binding;
            elementList.Add(ipsTimePositiveLineSegmentIpsToDerivationOffsetElement);
            elementList.Add(ipsTimePositiveLineSegmentIpsToDerivationOffsetElement.CreateOutputElement<LineSegment>());

            // The negative ring subtracts instead of adding. A 1.30 A fit minus the 0.15 A ring 2
            // distance gives 1.15 A, so the line lies below the fit whatever the sign of the raw
            // difference.
            var negativeRingIpsTimeElement = new Subtract();
            negativeRingIpsTimeElement.Output.Binding = "Ips Time Negative Ring Value";
            negativeRingIpsTimeElement.FindInput("minuend").Binding = ipsLSFitValueElement.Output.Binding;
            negativeRingIpsTimeElement.FindInput("subtrahend").Binding = ring2DifferenceAbsoluteElement.Output.Binding;
            elementList.Add(negativeRingIpsTimeElement);

            var negativeRingIpsTimeDataPointAbsoluteElement = new CreateDataPoint();
            negativeRingIpsTimeDataPointAbsoluteElement.Output.Binding = "Ips Time Negative Ring DataPoint Absolute";
            negativeRingIpsTimeDataPointAbsoluteElement.FindInput("abscissaValue").Binding = ipsTimeElement.Output.Binding;
            negativeRingIpsTimeDataPointAbsoluteElement.FindInput("ordinateValue").Binding = negativeRingIpsTimeElement.Output.Binding;
            elementList.Add(negativeRingIpsTimeDataPointAbsoluteElement);

            var negativeRingIpsTimeDataPointSignedElement = new ScaleVertically();
            negativeRingIpsTimeDataPointSignedElement.Output.Binding = "Ips Time Negative Ring DataPoint Signed";
            negativeRingIpsTimeDataPointSignedElement.FindInput("input").Binding = negativeRingIpsTimeDataPointAbsoluteElement.Output.Binding;
            negativeRingIpsTimeDataPointSignedElement.FindInput("scaleFactor").Binding = "Polarity Multiplier";
            elementList.Add(negativeRingIpsTimeDataPointSignedElement);

            // The offset-time end subtracts the same ring 2 distance from the fit at that time.
            var negativeRingIpsPlusDerivationOffsetTimeElement = new Subtract();
            negativeRingIpsPlusDerivationOffsetTimeElement.Output.Binding = "Ips+DerivationOffset Time Negative Ring Value";
            negativeRingIpsPlusDerivationOffsetTimeElement.FindInput("minuend").Binding = ipsPlusDerivationOffsetTimeLSFitValueElement.Output.Binding;
            negativeRingIpsPlusDerivationOffsetTimeElement.FindInput("subtrahend").Binding = ring2DifferenceAbsoluteElement.Output.Binding;
            elementList.Add(negativeRingIpsPlusDerivationOffsetTimeElement);

            var negativeRingIpsPlusDerivationOffsetTimeDataPointAbsoluteElement = new CreateDataPoint();
            negativeRingIpsPlusDerivationOffsetTimeDataPointAbsoluteElement.Output.Binding = "Ips+DerivationOffset Time Negative Ring DataPoint Absolute";
            negativeRingIpsPlusDerivationOffsetTimeDataPointAbsoluteElement.FindInput("abscissaValue").Binding = ipsPlusDerivationOffsetTimeElement.Output.Binding;
            negativeRingIpsPlusDerivationOffsetTimeDataPointAbsoluteElement.FindInput("ordinateValue").Binding = negativeRingIpsPlusDerivationOffsetTimeElement.Output.Binding;
            elementList.Add(negativeRingIpsPlusDerivationOffsetTimeDataPointAbsoluteElement);

            var negativeRingIpsPlusDerivationOffsetTimeDataPointSignedElement = new ScaleVertically();
            negativeRingIpsPlusDerivationOffsetTimeDataPointSignedElement.Output.Binding = "Ips+DerivationOffset Time Negative Ring DataPoint Signed";
            negativeRingIpsPlusDerivationOffsetTimeDataPointSignedElement.FindInput("input").Binding = negativeRingIpsPlusDerivationOffsetTimeDataPointAbsoluteElement.Output.Binding;
            negativeRingIpsPlusDerivationOffsetTimeDataPointSignedElement.FindInput("scaleFactor").Binding = "Polarity Multiplier";
            elementList.Add(negativeRingIpsPlusDerivationOffsetTimeDataPointSignedElement);

            // Connects the two signed negative-ring points into the segment drawn under "Negative
            // Ring (Ring2)".
            var ipsTimeNegativeLineSegmentIpsToDerivationOffsetElement = new CreateLineSegment();
            ipsTimeNegativeLineSegmentIpsToDerivationOffsetElement.Output.Binding = IpsNegativeRingLineSegmentIpsToDerivationOffsetKey;
            ipsTimeNegativeLineSegmentIpsToDerivationOffsetElement.FindInput("dataPoint1").Binding = negativeRingIpsTimeDataPointSignedElement.Output.Binding;
            ipsTimeNegativeLineSegmentIpsToDerivationOffsetElement.FindInput("dataPoint2").Binding = negativeRingIpsPlusDerivationOffsetTimeDataPointSignedElement.Output.Binding;
            elementList.Add(ipsTimeNegativeLineSegmentIpsToDerivationOffsetElement);
            elementList.Add(ipsTimeNegativeLineSegmentIpsToDerivationOffsetElement.CreateOutputElement<LineSegment>());

            return elementList;
        }

        /// <summary>
        /// Returns two elements, extractor first. The second is an output element of type T for the
        /// same binding. It is used for every extracted value that must reach the table or the
        /// chart; internal-only values call ExtractHBM0OhmJS001StandardProperty directly.
        /// </summary>
        private static IEnumerable<Element> ExtractHBM0OhmJS001StandardPropertyAndOutputIt<T>
            (
                Element hbmJS001StandardElement, 
                string outputBinding
            )
        {
            var solutionElement = ExtractHBM0OhmJS001StandardProperty(hbmJS001StandardElement,
                outputBinding);

            return new List<Element>()
            {
                solutionElement,
                WaveAppraiseCalculationManagerExtensions.CreateOutputElement<T>(solutionElement.Output.Binding)
            };
        }

        /// <summary>
        /// Changes and returns the given instance instead of creating a new one. It sets the output
        /// key and binds the element's "hbm0OhmJS001Standard" input to the calculation's output, so
        /// every extractor reads the one calculation result. Passing the same instance twice would
        /// leave it with only the last output key.
        /// </summary>
        private static Element ExtractHBM0OhmJS001StandardProperty
            (
                Element hbmOhmJS001StandardElement, 
                string outputBinding
            )
        {
            hbmOhmJS001StandardElement.Output.Binding = outputBinding;

            hbmOhmJS001StandardElement.FindInput("hbm0OhmJS001Standard").Binding = "HBM0OhmJS001Calculation";
           
            return hbmOhmJS001StandardElement;
        }

        /// <summary>
        /// Adds annotations, then table outputs, for Ips, rise time, decay time and ring in that
        /// order. It then adds a single string property, "Current Probe Type UI Output", whose key
        /// is not produced in this class.
        /// </summary>
        private void PopulateWaveformAndMeasurementBuckets(WaveformBucket waveformBucket, 
            Bucket measurementsBucket, Bucket propertiesBucket, string context)
        {
            AddIpsWaveformAnnotations(waveformBucket, context);
            AddIpsMeasurements(measurementsBucket, context);
            AddRiseTimeWaveformAnnotations(waveformBucket, context);
            AddRiseTimeMeasurements(measurementsBucket, context);
            AddDecayTimeWaveformAnnotations(waveformBucket, context);
            AddDecayTimeMeasurements(measurementsBucket, context);
            AddRingWaveformAnnotations(waveformBucket, context);
            AddRingMeasurements(measurementsBucket, context);

            propertiesBucket.AddOutput(new GARDENOR.Framework.Calculation.OutputParameters()
            {
                Name = "Current Probe Type UI Output",
                NameAbbreviated = "Current Probe",
                OutputType = typeof(string).AssemblyQualifiedName,
                ContextName = context,
                ColumnName =  "Value"
            });
        }
    }
}
