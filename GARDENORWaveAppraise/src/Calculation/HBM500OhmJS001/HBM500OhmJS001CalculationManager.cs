using ESDWaveformVerifier.DataTypes;
using GARDENOR.Framework.Calculation;
using GARDENOR.Framework.Units;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined.Elements.Output;
using GARDENOR.WaveAppraise.Model;
using GARDENOR.WaveAppraise.Settings;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using static GARDENOR.WaveAppraise.Calculation.WaveAppraiseCalculationManagerExtensions;

namespace GARDENOR.WaveAppraise.Calculation.HBM500OhmJS001
{
    //Element for HBM500 calculation
    public class HBM500OhmJS001Calculation : GARDENOR.Math.Pipelined.Element
    {
        //Method for HBM500OhmJS001Calculation element
        internal ESDWaveformVerifier.IHBM500OhmStandard Operation(GARDENOR.Math.DataTypes.Waveform waveform, double signedVoltage)
        {
            // A new standard object is built from the current-through-DUT waveform and signed
            // voltage; every property element below reads from this one result.
            return new ESDWaveformVerifier.HBM500OhmJS001.HBM500OhmJS001Standard(
                ConvertMathToPublicWaveform(waveform),
                signedVoltage);
        }

        private static ESDWaveformVerifier.DataTypes.Waveform ConvertMathToPublicWaveform(GARDENOR.Math.DataTypes.Waveform waveform)
        {
            // Copies each point's two tuple items into the verifier's own point type, keeping
            // point order.
            return new ESDWaveformVerifier.DataTypes.Waveform(
                waveform.DataPoints.Select(
                    dp => new ESDWaveformVerifier.DataTypes.DataPoint(dp.Item1, dp.Item2)));
        }
    }

    public class HBM500OhmJS001CalculationManager : WaveAppraiseCalculationManager
    {
        #region Fields
        /// <summary>
        /// Named after this class so log lines can be filtered per manager.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        //HBM500 specific output keys
        const string IpsValueKey = "Ips Value";
        const string IpsDataPointKey = "Ips DataPoint";
        const string IpsPassKey = "Ips Pass";
        const string IpsMaxSignedKey = "Ips Max Signed";
        const string IpsMinSignedKey = "Ips Min Signed";
        /// <summary>
        /// Same text as the shared keys of the same name, so bindings and annotations agree either
        /// way.
        /// </summary>
        const string RiseTimeStartDataPointKey = "Rise Time Start Data Point";
        const string RiseTimeEndDataPointKey = "Rise Time End Data Point";
        #endregion Fields

        #region Constructors

        public HBM500OhmJS001CalculationManager(HBM500OhmJS001Standard hbmStandardSettings, HBMDisplay hbmDisplaySettings)
            : base(WaveformType.HBM, hbmStandardSettings, hbmDisplaySettings)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Null if the base was given settings of another type; the members below would then throw
        /// on first use.
        /// </summary>
        private HBM500OhmJS001Standard HBMStandardSettings
        {
            get { return StandardSettings as HBM500OhmJS001Standard; }
        }

        private HBMDisplay HBMDisplaySettings
        {
            get { return DisplaySettings as HBMDisplay; }
        }

        #endregion Properties

        #region Methods

        #region Provided interface

        internal override IEnumerable<KeyValuePair<string, object>> GenerateImportedWaveformInitialInputs(ImportedWaveform importedWaveform)
        {
            // Base inputs come first, then the rise-time thresholds, zero-offset cutoff and
            // standard name taken from these settings.
            var initialInputs = new List<KeyValuePair<string, object>>(base.GenerateImportedWaveformInitialInputs(importedWaveform))
            {
                new KeyValuePair<string, object>(RiseTimeStartThresholdPercentKey, HBMStandardSettings.RiseTimeStartThresholdPercent),
                new KeyValuePair<string, object>(RiseTimeEndThresholdPercentKey, HBMStandardSettings.RiseTimeStopThresholdPercent),
                new KeyValuePair<string, object>(ZeroOffsetCutoffTimeKey, HBMStandardSettings.ZeroOffsetCutoffTime),
                new KeyValuePair<string, object>(StandardKey, "HBM 500-Ohm JS-001")
            };

            return initialInputs;
        }

        protected override IEnumerable<BucketGroup> GeneratePipelineBucketGroups()
        {
            // Empty context, so every output and annotation added here uses the default context
            // name.
            var context = string.Empty;
            
            var bucketGroups = new List<BucketGroup>(base.GeneratePipelineBucketGroups());

            //Waveform
            var waveformBucketGroup = bucketGroups.First(bg => bg.Name == WaveformBucketGroupName);
            // Takes the first waveform bucket whose name starts with "HBM"; First throws if the
            // base created none.
            var waveformBucket = waveformBucketGroup.Buckets.First(b => b.Name.StartsWith("HBM")) as WaveformBucket;
            // Fixes the chart time axis to the display settings instead of letting it follow the
            // data.
            waveformBucket.PrimaryXAxis.EnforcedMinimumValue = HBMDisplaySettings.ChartMinimumTime;
            waveformBucket.PrimaryXAxis.EnforcedMaximumValue = HBMDisplaySettings.ChartMaximumTime;

            //Measurements
            var measurementsBucketGroup = bucketGroups.First(bg => bg.Name == MeasurementsBucketGroupName);
            // First throws if the base did not create the measurements or properties bucket, so
            // those names must stay in step with the base.
            var measurementsBucket = measurementsBucketGroup.Buckets.First(b => b.Name == MeasurementsBucketName);

            //Properties
            var propertiesBucketGroup = bucketGroups.First(bg => bg.Name == PropertiesBucketGroupName);
            var propertiesBucket = propertiesBucketGroup.Buckets.First(b => b.Name == PropertiesBucketName);

            // Must run after the buckets are found and before they are returned, since it adds the
            // annotations and outputs to them.
            PopulateWaveformAndMeasurementBuckets(waveformBucket, measurementsBucket, propertiesBucket, context);

            return bucketGroups;
        }

        /// <summary>
        /// Adds the "PASS/FAIL" condition to text.
        /// </summary>
        /// <returns>Returns string content for result text block, should be same size.</returns>
        protected override IEnumerable<Tuple<string, string>> GetKeyAndTextValuesToCheck()
        {
            // Each pair is an output key and the row label it marks with pass or fail. "Rise Time
            // Pass" has to equal RiseTimePassKey.
            return new List<Tuple<string, string>>()
            {
                new Tuple<string, string>( IpsPassKey, "Peak Current (Ips)" ),
                new Tuple<string, string>( "Rise Time Pass", "Rise Time (Tr)" )
            };
        }

        protected override IEnumerable<GARDENOR.Math.Pipelined.Element> GeneratePipelineElements()
        {
            var elements = new List<GARDENOR.Math.Pipelined.Element>(base.GeneratePipelineElements());

            //HBM500 specific calculation setup
            var hbmCalculation = new HBM500OhmJS001Calculation();
            // The property elements bind their "hbm500OhmJS001Standard" input to this exact name.
            hbmCalculation.Output.Binding = "HBM500OhmJS001Calculation";
            // The check runs on the current-through-DUT waveform, not the raw voltage.
            hbmCalculation.FindInput("waveform").Binding = CurrentThroughDUTKey;
            hbmCalculation.FindInput("signedVoltage").Binding = SignedVoltageKey;
            // Added before the property elements that read its output.
            elements.Add(hbmCalculation);

            elements.AddRange(GenerateIpsPipelineElements());
            elements.AddRange(GenerateRiseTimePipelineElements());

            return elements;
        }

        #endregion Provided interface

        #region Helper Methods

        /// <summary>
        /// Generates the specific I_ps elements and output elements.
        /// </summary>
        /// <returns>The list of specific I_ps calculation and output elements.</returns>
        private static IEnumerable<GARDENOR.Math.Pipelined.Element> GenerateIpsPipelineElements()
        {
            // Each property yields a value element followed by its output element.
            var elements = new List<GARDENOR.Math.Pipelined.Element>();

            //Ips Value and Output
            elements.AddRange(ExtractHBM500OhmJS001StandardPropertyAndOutputIt<double>(
                new HBM500OhmJS001PeakCurrentValue(), IpsValueKey));

            //Ips DataPoint and Output
            elements.AddRange(ExtractHBM500OhmJS001StandardPropertyAndOutputIt<GARDENOR.Math.DataTypes.DataPoint>(
                new HBM500OhmJS001PeakCurrentDataPoint(), IpsDataPointKey));

            //Ips Min Allowed and Output
            elements.AddRange(ExtractHBM500OhmJS001StandardPropertyAndOutputIt<double>(
                new HBM500OhmJS001PeakCurrentAllowedMinimum(), IpsMinSignedKey));

            //Ips Max Allowed and Output
            elements.AddRange(ExtractHBM500OhmJS001StandardPropertyAndOutputIt<double>(
                new HBM500OhmJS001PeakCurrentAllowedMaximum(), IpsMaxSignedKey));

            //Ips In Spec and Output
            elements.AddRange(ExtractHBM500OhmJS001StandardPropertyAndOutputIt<bool>(
                new HBM500OhmJS001PeakCurrentIsPassing(), IpsPassKey));

            return elements;
        }

        /// <summary>
        /// Generates the specific rise time elements and output elements.
        /// </summary>
        /// <returns>The list of specific rise time calculation and output elements.</returns>
        private static IEnumerable<GARDENOR.Math.Pipelined.Element> GenerateRiseTimePipelineElements()
        {
            var elements = new List<GARDENOR.Math.Pipelined.Element>();

            //Rise Time End DataPoint and Output
            elements.AddRange(ExtractHBM500OhmJS001StandardPropertyAndOutputIt<GARDENOR.Math.DataTypes.DataPoint>(
                new HBM500OhmJS001RiseTimeEndDataPoint(), RiseTimeEndDataPointKey));
            
            //Rise Time Start DataPoint and Output
            elements.AddRange(ExtractHBM500OhmJS001StandardPropertyAndOutputIt<GARDENOR.Math.DataTypes.DataPoint>(
                new HBM500OhmJS001RiseTimeStartDataPoint(), RiseTimeStartDataPointKey));

            //Rise Time Value and Output
            elements.AddRange(ExtractHBM500OhmJS001StandardPropertyAndOutputIt<double>(
                new HBM500OhmJS001RiseTimeValue(), RiseTimeValueKey));

            //Rise Time Min Allowed and Output
            elements.AddRange(ExtractHBM500OhmJS001StandardPropertyAndOutputIt<double>(
                new HBM500OhmJS001RiseTimeAllowedMinimum(), RiseTimeMinKey));

            //Rise Time Max Allowed and Output
            elements.AddRange(ExtractHBM500OhmJS001StandardPropertyAndOutputIt<double>(
                new HBM500OhmJS001RiseTimeAllowedMaximum(), RiseTimeMaxKey));

            //Rise Time In Spec and Output
            elements.AddRange(ExtractHBM500OhmJS001StandardPropertyAndOutputIt<bool>(
                new HBM500OhmJS001RiseTimeIsPassing(), RiseTimePassKey));

            return elements;
        }

        /// <summary>
        /// Adds the annotations for Ips based on custom parameters.
        /// </summary>
        /// <param name="waveformBucket">The waveform bucket to add the annotations into.</param>
        /// <param name="context">The context name for the annotation.</param>
        private static void AddIpsWaveformAnnotations(GARDENOR.Framework.Calculation.WaveformBucket waveformBucket, string context)
        {
            // Name must match the "Ips DataPoint" output element for the line to find its point.
            waveformBucket.AddAnnotation(new HorizontalLineToPointAnnotation()
            {
                Name = "Ips DataPoint Output",
                NameAbbreviated = "Ips",
                StrokeColor = Colors.Red,
                StrokeThickness = 2,
                XAxisRank = AxisRank.Primary,
                YAxisRank = AxisRank.Primary,
                ContextName = context
            });
        }

        /// <summary>
        /// Adds the values for I_ps based on custom parameters.
        /// </summary>
        /// <param name="measurementsBucket">The measurements bucket to add the outputs into.</param>
        /// <param name="context">The context name for the annotation.</param>
        private static void AddIpsMeasurements(Bucket measurementsBucket, string context)
        {
            measurementsBucket.AddOutput(new OutputParameters()
            {
                Name = "Ips Value Output",
                NameAbbreviated = "Peak Current (Ips)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = SIUnitType.Ampere,
                ColumnName = "Value",
            });

            measurementsBucket.AddOutput(new OutputParameters()
            {
                Name = "Ips Pass Output",
                NameAbbreviated = "Peak Current (Ips)",
                OutputType = typeof(bool).AssemblyQualifiedName,
                BooleanFormat = BooleanFormat.PassFail,
                ContextName = context,
                ColumnName = "Pass?"
            });

            measurementsBucket.AddOutput(new OutputParameters()
            {
                Name = "Ips Min Signed Output",
                NameAbbreviated = "Peak Current (Ips)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = SIUnitType.Ampere,
                ColumnName = "Min"
            });

            measurementsBucket.AddOutput(new OutputParameters()
            {
                Name = "Ips Max Signed Output",
                NameAbbreviated = "Peak Current (Ips)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = SIUnitType.Ampere,
                ColumnName = "Max"
            });

            // Shows the signed max current from the base pipeline next to Ips; its key is not
            // produced in this class.
            measurementsBucket.AddOutput(new OutputParameters()
            {
                Name = "Current Through DUT Signed Max Value Output",
                NameAbbreviated = "Max Current (Ips Max)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = SIUnitType.Ampere,
                ColumnName = "Value"
            });
        }

        /// <summary>
        /// Adds the annotations for Rise Time based on custom parameters.
        /// </summary>
        /// <param name="waveformBucket">The waveform bucket to add the annotations into.</param>
        /// <param name="context">The context name for the annotation.</param>
        private static void AddRiseTimeWaveformAnnotations(GARDENOR.Framework.Calculation.WaveformBucket waveformBucket, string context)
        {
            // Each rise-time point gets a vertical and a horizontal line, both bound to the same
            // point output by Name.
            waveformBucket.AddAnnotation(new VerticalLineToPointAnnotation()
            {
                Name = "Rise Time Start Data Point Output",
                NameAbbreviated = RiseTimeStartDataPointKey,
                StrokeColor = Colors.Red,
                StrokeThickness = 2,
                XAxisRank = AxisRank.Primary,
                YAxisRank = AxisRank.Primary,
                ContextName = context
            });

            waveformBucket.AddAnnotation(new HorizontalLineToPointAnnotation()
            {
                Name = "Rise Time Start Data Point Output",
                NameAbbreviated = RiseTimeStartDataPointKey,
                StrokeColor = Colors.Red,
                StrokeThickness = 2,
                XAxisRank = AxisRank.Primary,
                YAxisRank = AxisRank.Primary,
                ContextName = context
            });

            waveformBucket.AddAnnotation(new VerticalLineToPointAnnotation()
            {
                Name = "Rise Time End Data Point Output",
                NameAbbreviated = RiseTimeEndDataPointKey,
                StrokeColor = Colors.Red,
                StrokeThickness = 2,
                XAxisRank = AxisRank.Primary,
                YAxisRank = AxisRank.Primary,
                ContextName = context
            });

            waveformBucket.AddAnnotation(new HorizontalLineToPointAnnotation()
            {
                Name = "Rise Time End Data Point Output",
                NameAbbreviated = RiseTimeEndDataPointKey,
                StrokeColor = Colors.Red,
                StrokeThickness = 2,
                XAxisRank = AxisRank.Primary,
                YAxisRank = AxisRank.Primary,
                ContextName = context
            });
        }

        /// <summary>
        /// Adds the values for rise time based on custom parameters.
        /// </summary>
        /// <param name="measurementsBucket">The measurements bucket to add the outputs into.</param>
        /// <param name="context">The context name for the annotation.</param>
        private static void AddRiseTimeMeasurements(Bucket measurementsBucket, string context)
        {
            measurementsBucket.AddOutput(new OutputParameters()
            {
                Name = "Rise Time Value Output",
                NameAbbreviated = "Rise Time (Tr)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = SIUnitType.Second,
                ColumnName = "Value",
            });

            measurementsBucket.AddOutput(new OutputParameters()
            {
                Name = "Rise Time Pass Output",
                NameAbbreviated = "Rise Time (Tr)",
                OutputType = typeof(bool).AssemblyQualifiedName,
                BooleanFormat = BooleanFormat.PassFail,
                ContextName = context,
                ColumnName = "Pass?"
            });

            measurementsBucket.AddOutput(new OutputParameters()
            {
                Name = "Rise Time Min Output",
                NameAbbreviated = "Rise Time (Tr)",
                OutputType = typeof(double).AssemblyQualifiedName,
                ContextName = context,
                UnitType = SIUnitType.Second,
                ColumnName = "Min"
            });

            measurementsBucket.AddOutput(new OutputParameters()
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
        /// Generates calculation element "hbm500OhmJS0001Standard.[outputBinding]" and output elements "[outputBinding]" and "[outputBinding] Output".
        /// </summary>
        /// <typeparam name="T">The type the standard property extracts to.</typeparam>
        /// <param name="hbmJS001StandardElement">The element to be bound must be of element "hbmJS001Standard.[outputBinding_Key]".</param>
        /// <param name="outputBinding">A reference to the output element to be addded.</param>
        /// <returns>Returns the linked list of the value element then the output element.</returns>
        private static IEnumerable<GARDENOR.Math.Pipelined.Element> ExtractHBM500OhmJS001StandardPropertyAndOutputIt<T>(
            GARDENOR.Math.Pipelined.Element hbmJS001StandardElement, string outputBinding)
        {
            // Mutates and returns the element passed in rather than a copy.
            var valueElement = ExtractHBM500OhmJS001StandardProperty(hbmJS001StandardElement, outputBinding);
            // Binds the output element to the value element's binding, e.g. "Rise Time Value"
            // gives "Rise Time Value Output".
            var outputElement = CreateOutputElement<T>(valueElement.Output.Binding);

            return new List<GARDENOR.Math.Pipelined.Element>() { valueElement, outputElement };
        }

        /// <summary>
        /// Generates calculation elements for "hbm500OhmJS0001Standard.[outputBinding]" and "[outputBinding]".
        /// </summary>
        /// <param name="hbm500OhmJS001StandardElement">The element to be bound must be of element "hbmJS001Standard.[outputBinding_Key]".</param>
        /// <param name="outputBinding">A reference to the output element to be addded.</param>
        /// <returns>Returns the linked list of calculation ellements.</returns>
        private static GARDENOR.Math.Pipelined.Element ExtractHBM500OhmJS001StandardProperty(
            GARDENOR.Math.Pipelined.Element hbm500OhmJS001StandardElement, string outputBinding)
        {
            // Sets the binding on the caller's element, so each element instance should be passed
            // in only once.
            hbm500OhmJS001StandardElement.Output.Binding = outputBinding;
            // Every property element reads from the single standard calculation element.
            hbm500OhmJS001StandardElement.FindInput("hbm500OhmJS001Standard").Binding = "HBM500OhmJS001Calculation";

            return hbm500OhmJS001StandardElement;
        }

        /// <summary>
        /// Populate the waveform and measurements buckets with necessary annotations and outputs.
        /// </summary>
        /// <param name="waveformBucket">The waveform bucket to add annotations to.</param>
        /// <param name="measurementsBucket">The measurements bucket to add results to.</param>
        /// <param name="propertiesBucket">The properties bucket to add polarity check to.</param>
        /// <param name="context">The context name under which we work.</param>
        private void PopulateWaveformAndMeasurementBuckets(WaveformBucket waveformBucket,
            Bucket measurementsBucket, Bucket propertiesBucket, string context)
        {
            // Ips items are added before rise-time items, which sets their order in the chart and
            // measurement table.
            AddIpsWaveformAnnotations(waveformBucket, context);
            AddIpsMeasurements(measurementsBucket, context);
            AddRiseTimeWaveformAnnotations(waveformBucket, context);
            AddRiseTimeMeasurements(measurementsBucket, context);

            //Display ESD specific inputs
            propertiesBucket.AddOutput(new OutputParameters()
            {
                Name = "Current Probe Type UI Output",
                NameAbbreviated = "Current Probe",
                OutputType = typeof(string).AssemblyQualifiedName,
                ContextName = context,
                ColumnName = "Value"
            });
        }

        #endregion Helper Methods

        #endregion Methods
    }
}
