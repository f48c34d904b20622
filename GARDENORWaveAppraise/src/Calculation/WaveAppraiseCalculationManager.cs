/*
 * Base for waveform appraisal calculators: it wires pipeline elements that turn an imported raw
 * waveform and its metadata into a "Current Through DUT" waveform and its signed peak, plus the
 * bucket groups that display those values. The constructor gets elements and bucket groups from
 * two virtual generators, registers them with a CalculationManager and wraps that in a view model.
 * Subclasses extend both generators and name, through GetKeyAndTextValuesToCheck, the boolean
 * outputs that decide pass or fail. Results are run and stored per voltage, rounded to a whole
 * number, by AppendRawResultToCache, then read back by UITick and RetrieveCacheItemsForEvent. The
 * two Show methods switch between the single-waveform view and the overview of all waveforms.
 */
namespace GARDENOR.WaveAppraise.Calculation
{
  using GARDENOR.Framework.Calculation;
  using GARDENOR.Framework.Converters;
  using GARDENOR.Math.DataTypes;
  using GARDENOR.Math.Pipelined;
  using GARDENOR.Math.Pipelined.Elements.Arithmetic;
  using GARDENOR.Math.Pipelined.Elements.DataPoint;
  using GARDENOR.Math.Pipelined.Elements.Waveform;
  using ScaleVertically = GARDENOR.Math.Pipelined.Elements.Waveform.ScaleVertically;
  using GARDENOR.WaveAppraise.Model;
  using GARDENOR.WaveAppraise.Settings;
  using log4net;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows.Media.Imaging;
  using GARDENOR.Math.Pipelined.Elements.Boolean;
  using GARDENOR.Framework.Utilities;
  using Prism.Mvvm;
  using System.IO;
  using System.Dynamic;

  /// <summary>
  /// Derives from the Prism BindableBase so it can raise property-change notifications. It owns the
  /// per-voltage caches and the calculation view model built in its constructor.
  /// </summary>
  public abstract class WaveAppraiseCalculationManager : BindableBase
  {
    /// <summary>
    /// The logger is resolved once, in the static initializer, so it is named after this abstract
    /// base type even when a subclass is running.
    /// </summary>
    private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// These constants are binding keys. Pipeline elements publish values under these strings and
    /// read their inputs from them, so renaming one changes how elements connect.
    /// </summary>
    private const string SamplingFrequencyKey = "Sampling Frequency";
    private const string DataPointCountKey = "DataPoint Count";
    private const string RiseTimeMaxKey = "Rise Time Max";
    private const string RiseTimeStartThresholdValueKey = "Rise Time Start Threshold Value";
    private const string RiseTimeStartTimeKey = "Rise Time Start Time";
    private const string RiseTimeStartDataPointAbsoluteKey = "Rise Time Start Data Point Absolute";
    private const string RiseTimeEndThresholdValueKey = "Rise Time End Threshold Value";
    private const string RiseTimeEndDataPointAbsoluteKey = "Rise Time End Data Point Absolute";
    private const string RiseTimeEndTimeKey = "Rise Time End Time";
    private const string RiseTimeKey = "Rise Time";
    private const string CurrentThroughDUTAbsoluteMaxValueKey = "Current Through DUT Absolute Max Value";
    private const string CurrentThroughDUTSignedMaxDataPointKey = "Current Through DUT Signed Max Data Point";
    private const string CurrentThroughDUTAbsoluteUntilRiseTimeEndTimeKey = "Current Through DUT Absolute Until Rise Time End Time";
    private const string AdditionalAttenuationNegatedKey = "Additional Attenuation Negated";
    private const string VerticallyZeroedKey = "Vertically Zeroed";
    private const string HorizontallyZeroedKey = "Horizontally Zeroed";
    private const string AdditionalAttenuationVoltageRatioKey = "Additional Attenuation Voltage Ratio";
    private const string CurrentThroughDUTAbsoluteMaxDataPointKey = "Current Through DUT Absolute Max Data Point";

    /// <summary>
    /// The raw waveform bucket is created with this exact name, and GetProcessedWaveformBucketVM
    /// uses it to tell the raw bucket apart from the processed one.
    /// </summary>
    private const string RawWaveformBucketName = "RAW WAVEFORM";
    private const string UnsignedVoltageKey = "Unsigned Voltage";
    /// <summary>
    /// ShowSelectedWaveformBuckets and ShowOverviewBuckets look the overview group up by this name,
    /// so it has to match the group created in GeneratePipelineBucketGroups.
    /// </summary>
    private const string WaveformsOverviewBucketGroupName = "Waveforms Overview Group";
    private const string WaveformIsPositivePolarityKey = "Waveform Is Positive Polarity";

    /// <summary>
    /// Its display description names the processed waveform bucket, and with an "S" added, its
    /// overview bucket.
    /// </summary>
    private readonly WaveformType waveformType;

    /// <summary>
    /// Item1 is the base key of a boolean pipeline output; IsPassing adds " Output" to it. Item2 is
    /// the text used in failure messages. A null sequence, or any null tuple in it, makes IsPassing
    /// fail with a warning.
    /// </summary>
    protected abstract IEnumerable<Tuple<string, string>> GetKeyAndTextValuesToCheck();

    /// <summary>
    /// Holds one ExpandoObject of cached pipeline values per voltage. The key is the voltage
    /// rounded away from zero to a whole number and stored as a double, so 999.6 and 1000.4 share
    /// the 1000 entry.
    /// </summary>
    private readonly Dictionary<double, ExpandoObject> importedWaveformsPipelineCaches
      = new Dictionary<double, ExpandoObject>();

    /// <summary>
    /// Overrides of GeneratePipelineElements and GeneratePipelineBucketGroups run inside this base
    /// constructor. They can use waveformType and both settings objects because those are assigned
    /// first, but they run before any derived constructor body.
    /// </summary>
    public WaveAppraiseCalculationManager(WaveformType waveformType, Standard standardSettings, Display displaySettings)
    {
      this.waveformType = waveformType;

      this.StandardSettings = standardSettings;
      this.DisplaySettings = displaySettings;

      // A fresh CalculationManager per instance, so each appraisal type has its own element graph
      // and bucket layout.
      var calculationManager = new CalculationManager();

      // Elements are registered before bucket groups; the buckets display outputs that these
      // elements produce.
      foreach (var i in this.GeneratePipelineElements())
      {
        calculationManager.AddElement(i);
      }

      foreach (var i in this.GeneratePipelineBucketGroups())
      {
        calculationManager.AddBucketGroup(i);
      }


      // The view model is the only stored reference to the manager. The CalculationManager
      // property reads it back through here.
      this.CalculationManagerViewModel = new CalculationManagerViewModel(calculationManager);
    }

    /// <summary>
    /// Forwards to the manager held by the view model, so both always refer to the same instance.
    /// </summary>
    public CalculationManager CalculationManager
    {
      get
      {
        return this.CalculationManagerViewModel.CalculationManager;
      }
    }

    public CalculationManagerViewModel CalculationManagerViewModel { get; private set; }

    protected Standard StandardSettings { get; private set; }

    protected Display DisplaySettings { get; private set; }

    /// <summary>
    /// Returns true with an empty message only when every checked output is present and true. Each
    /// false output adds a "Failed …" line and each absent one adds a "… value missing" line. An
    /// empty check list passes by default. Example: ("Rise Time", "rise time") looks up "Rise Time
    /// Output"; a false value there yields "Failed rise time".
    /// </summary>
    public Tuple<bool, string> IsPassing(IDictionary<string, object> pipelineOutput)
    {
      var allPassing = true;
      var sb = new System.Text.StringBuilder();
      if (pipelineOutput != null)
      {
        var keyValuesToCheck = this.GetKeyAndTextValuesToCheck();
        // The sequence is enumerated here by All and again by the foreach loop below, so the
        // subclass implementation is read twice.
        if (keyValuesToCheck != null && keyValuesToCheck.All(ktv => ktv != null))
        {
          foreach (var keyValuesString in keyValuesToCheck)
          {
            // Output values are looked up under the base key plus " Output", the same naming the
            // bucket outputs in this class use.
            var key = $"{keyValuesString.Item1} Output";

            if (pipelineOutput.ContainsKey(key))
            {
              // The stored value must be a boxed bool. Any other type, or null, makes the unboxing
              // cast throw instead of counting as a failure.
              if (!(bool)pipelineOutput[key])
              {
                allPassing = false;
                sb.AppendLine("Failed " + keyValuesString.Item2);
              }
            }
            else
            {
              allPassing = false;
              sb.AppendLine(keyValuesString.Item2 + " value missing");
            }
          }
        }
        else
        {
          // A misconfigured check list counts as a failure and not as a pass, so no result can
          // pass without being checked.
          var warnMessage = $"The concrete Standard class returned null (or inner values were null) when queried for Keys to check for passing";
          Logger.Warn(warnMessage);
          allPassing = false;
          sb.Append(warnMessage);
        }
      }
      else
      {
        var warnMessage = "PipelineOutput was null";
        Logger.Warn(warnMessage);
        allPassing = false;
        sb.Append(warnMessage);
      }

      // Item1 is the overall verdict; Item2 holds the failure lines, or the warning text when the
      // inputs were null.
      return new Tuple<bool, string>(allPassing, sb.ToString());
    }

    /// <summary>
    /// Renders the processed waveform bucket, picked by GetProcessedWaveformBucketVM, as a PNG of
    /// the given size into the caller's stream.
    /// </summary>
    public void SaveProcessedWaveformAsPNGToStream(double width, double height, Stream stream)
    {
      var bvm = this.GetProcessedWaveformBucketVM();
      bvm.SaveAsPNGToStream(width, height, stream);
    }

    /// <summary>
    /// Same bucket lookup as the PNG export, returned as an in-memory bitmap for the caller to use.
    /// </summary>
    public BitmapSource SaveProcessedWaveformAsBitmapSource(double width, double height)
    {
      var bvm = this.GetProcessedWaveformBucketVM();
      return bvm.SaveAsBitmapSource(width, height);
    }

    /// <summary>
    /// Picks the first bucket in "Waveform Group" whose name is not the raw bucket name.
    /// GeneratePipelineBucketGroups adds the processed bucket first, so that is the one found.
    /// Returns null when the group is absent or every bucket carries the raw name.
    /// </summary>
    private BucketViewModel GetProcessedWaveformBucketVM()
    {
      var processedWaveformBucketGroup
        = this.CalculationManagerViewModel
        .BucketGroupViewModels
        .FirstOrDefault(bgvm => bgvm.BucketGroup.Name == "Waveform Group");

      if (processedWaveformBucketGroup != null)
      {
        return processedWaveformBucketGroup
        .BucketViewModels
        .FirstOrDefault(bvm => bvm.Bucket.Name != RawWaveformBucketName);
      }

      return null;
    }

    /// <summary>
    /// Rounds the voltage the same way as UITick and RetrieveCacheItemsForEvent, so all three
    /// address the same cache entry. The entry for that voltage is created on first use and then
    /// passed to the manager with the raw result and event number.
    /// </summary>
    internal void AppendRawResultToCache(ExpandoObject rawResult, int eventNumber, double voltage)
    {
      // AwayFromZero sends midpoints outward: 2.5 becomes 3 and -2.5 becomes -3. Convert.ToInt32
      // throws OverflowException for values outside the int range.
      int voltageInt = Convert.ToInt32(Math.Round(voltage, MidpointRounding.AwayFromZero));

      if (!this.importedWaveformsPipelineCaches.ContainsKey(voltageInt))
      {
        this.importedWaveformsPipelineCaches[voltageInt] = new ExpandoObject();
      }

      // The rounded voltage, not the original value, is what the manager receives along with the
      // event number.
      this.CalculationManager.ExecutePipelineUsingRawDataThenCache(
        rawResult,
        this.importedWaveformsPipelineCaches[voltageInt],
        eventNumber,
        voltageInt);
    }

    /// <summary>
    /// The cache entry is looked up by indexer, so the voltage must already have been cached by
    /// AppendRawResultToCache, or be near 0 after ClearCache. Otherwise a KeyNotFoundException is
    /// thrown. The snapshot is set on the calling thread; the refresh itself goes through
    /// DispatcherHelper to the UI.
    /// </summary>
    internal void UITick(double voltage)
    {
      int voltageInt = Convert.ToInt32(Math.Round(voltage, MidpointRounding.AwayFromZero));

      // The snapshot must be set before the UI refresh below, because that refresh draws from it.
      this.CalculationManagerViewModel.SetCurrentCacheSnapshot(
        this.importedWaveformsPipelineCaches[voltageInt]);

      // Exceptions raised inside the dispatched refresh are logged and swallowed, so a drawing
      // error never reaches the caller of UITick.
      DispatcherHelper.CheckBeginInvokeOnUI(() =>
      {
        try
        {
          this.CalculationManagerViewModel.UITick();
        }
        catch (Exception ex)
        {
          Logger.Error($"Error while calling UITick on CalculationManagerViewModel", ex);
        }
      });
    }

    internal void ClearCache()
    {
      // Any voltage from -0.5 up to but not including 0.5 rounds to 0 and hits the re-added empty
      // entry, so UITick for those voltages still finds a snapshot after a clear.
      this.importedWaveformsPipelineCaches.Clear();

      // always include the 0 entry
      this.importedWaveformsPipelineCaches[0.0] = new ExpandoObject();
    }

    /// <summary>
    /// Collects every cached value for one event at the rounded voltage and strips the event suffix
    /// from its key. Returns an empty dictionary when that voltage has no cache.
    /// </summary>
    internal IDictionary<string, object> RetrieveCacheItemsForEvent(int eventNumber, double voltage)
    {
      int voltageInt = Convert.ToInt32(Math.Round(voltage, MidpointRounding.AwayFromZero));

      var cacheItemsForEvent = new Dictionary<string, object>();

      if (this.importedWaveformsPipelineCaches.ContainsKey(voltageInt))
      {
        // The brackets keep event numbers apart: for event 3 the suffix is "[3]", which "Rise Time
        // Output[3]" ends with but "Rise Time Output[13]" does not.
        string bracketedEventNumber = "[" + eventNumber + "]";

        foreach (var keyValuePair in this.importedWaveformsPipelineCaches[voltageInt])
        {
          // ExpandoObject enumerates as string/object pairs, so each cached member name is matched
          // as text.
          if (keyValuePair.Key.EndsWith(bracketedEventNumber))
          {
            // Replace removes every occurrence of the bracketed number, so "Rise Time Output[3]"
            // becomes "Rise Time Output". Add throws if two stripped keys collide.
            cacheItemsForEvent.Add(
              keyValuePair.Key.Replace(bracketedEventNumber, string.Empty),
              keyValuePair.Value);
          }
        }
      }

      return cacheItemsForEvent;
    }

    /// <summary>
    /// Shows the single-waveform and measurements groups and hides the overview group. The waveform
    /// and overview groups cover the same grid area, so only one of them is visible at a time.
    /// First throws if any of the three groups is absent. "Properties Group" is left as it is.
    /// </summary>
    internal void ShowSelectedWaveformBuckets()
    {
      var rawWaveformBucketName = EnumDisplayDescriptionConverter.GetDescription(this.waveformType) + " WAVEFORM";
      var waveformGroup
          = this.CalculationManagerViewModel
          .BucketGroupViewModels
          .First(bgvm => bgvm.BucketGroup.Name == "Waveform Group");
      var measurementsGroup
          = this.CalculationManagerViewModel
          .BucketGroupViewModels
          .First(bgvm => bgvm.BucketGroup.Name == "Measurements Group");
      var overviewGroup
        = this
        .CalculationManagerViewModel
        .BucketGroupViewModels
        .First(bgvm => bgvm.BucketGroup.Name == WaveformsOverviewBucketGroupName);

      // Makes both the processed and the raw waveform buckets visible together.
      foreach (var bucket in waveformGroup.BucketViewModels)
      {
        bucket.IsVisible = true;
      }

      foreach (var bucket in measurementsGroup.BucketViewModels)
      {
        bucket.IsVisible = true;
      }

      // Hides the overview history buckets that share the waveform group's area.
      foreach (var bucket in overviewGroup.BucketViewModels)
      {
        bucket.IsVisible = false;
      }
    }

    /// <summary>
    /// Mirror of ShowSelectedWaveformBuckets: hides the waveform and measurements buckets and shows
    /// the overview history buckets. The properties buckets are again left untouched.
    /// </summary>
    internal void ShowOverviewBuckets()
    {
      var rawWaveformBucketName = EnumDisplayDescriptionConverter.GetDescription(this.waveformType) + " WAVEFORM";
      var waveformGroup
          = this.CalculationManagerViewModel
          .BucketGroupViewModels
          .First(bgvm => bgvm.BucketGroup.Name == "Waveform Group");
      var measurementsGroup
          = this.CalculationManagerViewModel
          .BucketGroupViewModels
          .First(bgvm => bgvm.BucketGroup.Name == "Measurements Group");
      var overviewGroup
        = this
        .CalculationManagerViewModel
        .BucketGroupViewModels
        .First(bgvm => bgvm.BucketGroup.Name == WaveformsOverviewBucketGroupName);

      foreach (var bucket in waveformGroup.BucketViewModels)
      {
        bucket.IsVisible = false;
      }

      foreach (var bucket in measurementsGroup.BucketViewModels)
      {
        bucket.IsVisible = false;
      }

      foreach (var bucket in overviewGroup.BucketViewModels)
      {
        bucket.IsVisible = true;
      }
    }

    /// <summary>
    /// Turns an imported waveform into the named starting values the pipeline reads. The names
    /// match the bindings used in GeneratePipelineElements, such as "Raw Waveform", "Signed
    /// Voltage" and "Current Probe Type". Subclasses may override this to add inputs.
    /// </summary>
    internal virtual IEnumerable<KeyValuePair<string, object>> GenerateImportedWaveformInitialInputs(
      ImportedWaveform importedWaveform)
    {
      // A null waveform is rejected up front, before any property of it is read.
      if (importedWaveform == null)
      {
        throw new ArgumentNullException($"{nameof(importedWaveform)} cannot be null");
      }

      // "Current Probe Type" carries the enum's ToString text that the CurrentProbe element is
      // bound to. "Current Probe Type UI" carries the display description for the properties
      // panel. "Absolute Voltage" is the magnitude, so -1000 gives 1000.
      List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>
      {
        new KeyValuePair<string, object>("Zero Value", 0),
        new KeyValuePair<string, object>("Additional Attenuation", importedWaveform.Attenuation),
        new KeyValuePair<string, object>("Date", importedWaveform.Date),
        new KeyValuePair<string, object>("Oscilloscope Model", importedWaveform.OscilloscopeModel),
        new KeyValuePair<string, object>("Oscilloscope Serial Number", importedWaveform.OscilloscopeSerialNumber),
        new KeyValuePair<string, object>("Oscilloscope Calibration Due Date", importedWaveform.OscilloscopeCalibrationDueDate),
        new KeyValuePair<string, object>("Operator", importedWaveform.Operator),
        new KeyValuePair<string, object>("Current Probe Type", importedWaveform.CurrentProbe.ToString()),
        new KeyValuePair<string, object>("Current Probe Type UI", EnumDisplayDescriptionConverter.GetDescription(importedWaveform.CurrentProbe)),
        new KeyValuePair<string, object>("Raw Waveform", importedWaveform.RawWaveform),
        new KeyValuePair<string, object>("Signed Voltage", importedWaveform.Voltage),
        new KeyValuePair<string, object>("Absolute Voltage", Math.Abs(importedWaveform.Voltage)),
        new KeyValuePair<string, object>("Tester Model", importedWaveform.TesterModel),
        new KeyValuePair<string, object>("Tester Serial Number", importedWaveform.TesterSerialNumber)
      };

      // A channel of 0 is treated as not set, and no channel value is added.
      if (importedWaveform.OscilloscopeChannel != 0)
      {
        items.Add(new KeyValuePair<string, object>(
          "Oscilloscope Channel", importedWaveform.OscilloscopeChannel));
      }

      // The serial number is passed on only when the model is not blank and differs from the
      // serial. For example, model "X" with serial "X" yields an empty serial.
      if (!string.IsNullOrWhiteSpace(importedWaveform.OscilloscopeModel) && 
        importedWaveform.OscilloscopeModel != importedWaveform.OscilloscopeSerialNumber)
      {
        items.Add(new KeyValuePair<string, object>(
          "Oscilloscope Serial Number", importedWaveform.OscilloscopeSerialNumber));
      }
      else
      {
        items.Add(new KeyValuePair<string, object>("Oscilloscope Serial Number", string.Empty));
      }
      return items;
    }

    /// <summary>
    /// Builds four groups on a shared grid whose column and row spans each add up to 100. Waveform
    /// and overview groups fill columns 33 to 100 and overlap; measurements and properties split
    /// columns 0 to 33 into top and bottom halves. Output names follow the "&lt;key&gt; Output"
    /// pattern.
    /// </summary>
    protected virtual IEnumerable<BucketGroup> GeneratePipelineBucketGroups()
    {
      string context = string.Empty;

      List<BucketGroup> bucketGroups = new List<BucketGroup>();

      // This group's name is what GetProcessedWaveformBucketVM and both Show methods search for.
      var waveformBucketGroup = new BucketGroup
      {
        Name = "Waveform Group",
        Column = 33,
        ColumnSpan = 67,
        Row = 0,
        RowSpan = 100
      };
      bucketGroups.Add(waveformBucketGroup);


      // Added before the raw bucket so GetProcessedWaveformBucketVM finds it as the first bucket
      // without the raw name.
      WaveformBucket processedWaveformBucket = new WaveformBucket();
      waveformBucketGroup.AddBucket(processedWaveformBucket);
      // If the waveform type's description were "RAW", this name would equal the raw bucket name,
      // and the processed bucket could no longer be told apart.
      processedWaveformBucket.Name = EnumDisplayDescriptionConverter.GetDescription(this.waveformType) + " WAVEFORM";
      processedWaveformBucket.PrimaryXAxis.AxisType = AxisType.Time;
      processedWaveformBucket.PrimaryYAxis.AxisType = AxisType.Current;
      processedWaveformBucket.PrimaryYAxis.AllowScalingChoice = true;
      processedWaveformBucket.SecondaryXAxis.IsVisible = false;
      processedWaveformBucket.SecondaryYAxis.IsVisible = false;
      processedWaveformBucket.ShowWatermark = true;
      // Plots the current waveform against time on the primary axes. The Y axis is typed as
      // current because the pipeline converts voltage through the probe setting.
      processedWaveformBucket.AddOutput(new OutputParameters()
      {
        Name = "Current Through DUT Output",
        NameAbbreviated = "Current Through DUT",
        OutputType = typeof(Waveform).AssemblyQualifiedName,
        XAxisRank = AxisRank.Primary,
        YAxisRank = AxisRank.Primary,
        ContextName = context
      });

      // Shows the unprocessed waveform on a voltage axis, so the input can be compared with the
      // processed current.
      WaveformBucket rawWaveformBucket = new WaveformBucket();
      waveformBucketGroup.AddBucket(rawWaveformBucket);
      rawWaveformBucket.Name = RawWaveformBucketName;
      rawWaveformBucket.PrimaryXAxis.AxisType = AxisType.Time;
      rawWaveformBucket.PrimaryYAxis.AxisType = AxisType.Voltage;
      rawWaveformBucket.PrimaryYAxis.AllowScalingChoice = true;
      rawWaveformBucket.SecondaryXAxis.IsVisible = false;
      rawWaveformBucket.SecondaryYAxis.IsVisible = false;
      rawWaveformBucket.ShowWatermark = true;
      rawWaveformBucket.AddOutput(new OutputParameters()
      {
        Name = "Raw Waveform Output",
        NameAbbreviated = "Raw Waveform",
        OutputType = typeof(Waveform).AssemblyQualifiedName,
        XAxisRank = AxisRank.Primary,
        YAxisRank = AxisRank.Primary,
        ContextName = context
      });

      // The measurements bucket starts with no outputs here, and only its visibility is toggled by
      // the Show methods.
      var measurementsBucketGroup = new BucketGroup
      {
        Name = "Measurements Group",
        Column = 0,
        ColumnSpan = 33,
        Row = 0,
        RowSpan = 50
      };
      bucketGroups.Add(measurementsBucketGroup);
      // Subclasses can reach this bucket through the group name "Measurements Group" to add their
      // measured values.
      ValueBucket measurementBucket = new ValueBucket();
      measurementsBucketGroup.AddBucket(measurementBucket);
      measurementBucket.Name = "MEASUREMENTS";


      // The bottom-left half of the grid. The Show methods never change it, so it stays visible in
      // both views.
      var propertiesBucketGroup = new BucketGroup
      {
        Name = "Properties Group",
        Column = 0,
        ColumnSpan = 33,
        Row = 50,
        RowSpan = 50
      };
      bucketGroups.Add(propertiesBucketGroup);
      ValueBucket propertiesBucket = new ValueBucket();
      propertiesBucketGroup.AddBucket(propertiesBucket);
      propertiesBucket.Name = "PROPERTIES";
      // Voltage is formatted with its SI unit and attenuation with a "0.## dB" pattern. The other
      // properties show their raw values in a column named "Value".
      propertiesBucket.AddOutput(new OutputParameters()
      {
        Name = "Signed Voltage Output",
        NameAbbreviated = "Voltage",
        OutputType = typeof(double).AssemblyQualifiedName,
        ContextName = context,
        UnitType = GARDENOR.Framework.Units.SIUnitType.Voltage,
        ColumnName = "Value"
      });
      propertiesBucket.AddOutput(new OutputParameters()
      {
        Name = "Additional Attenuation Output",
        NameAbbreviated = "Attenuation",
        OutputType = typeof(double).AssemblyQualifiedName,
        ContextName = context,
        NumberFormat = "0.## dB",
        ColumnName = "Value"
      });
      propertiesBucket.AddOutput(new OutputParameters()
      {
        Name = "Date Output",
        NameAbbreviated = "Date",
        OutputType = typeof(DateTime).AssemblyQualifiedName,
        ContextName = context,
        ColumnName = "Value"
      });
      propertiesBucket.AddOutput(new OutputParameters()
      {
        Name = "Tester Model Output",
        NameAbbreviated = "Tester Model",
        OutputType = typeof(string).AssemblyQualifiedName,
        ContextName = context,
        ColumnName = "Value"
      });
      propertiesBucket.AddOutput(new OutputParameters()
      {
        Name = "Tester Serial Number Output",
        NameAbbreviated = "Tester Serial #",
        OutputType = typeof(string).AssemblyQualifiedName,
        ContextName = context,
        ColumnName = "Value"
      });
      propertiesBucket.AddOutput(new OutputParameters()
      {
        Name = "Oscilloscope Channel Output",
        NameAbbreviated = "Scope Channel",
        OutputType = typeof(int).AssemblyQualifiedName,
        ContextName = context,
        ColumnName = "Value"
      });

      propertiesBucket.AddOutput(new OutputParameters()
      {
        Name = "DataPoint Count Output",
        NameAbbreviated = "Data Points",
        OutputType = typeof(int).AssemblyQualifiedName,
        ContextName = context,
        ColumnName = "Value"
      });
      propertiesBucket.AddOutput(new OutputParameters()
      {
        Name = "Sampling Frequency Output",
        NameAbbreviated = "Sampling Rate",
        OutputType = typeof(int).AssemblyQualifiedName,
        ContextName = context,
        UnitType = GARDENOR.Framework.Units.SIUnitType.Frequency,
        ColumnName = "Value"
      });
      propertiesBucket.AddOutput(new OutputParameters()
      {
        Name = "Oscilloscope Model Output",
        NameAbbreviated = "Scope Model",
        OutputType = typeof(string).AssemblyQualifiedName,
        ContextName = context,
        ColumnName = "Value"
      });
      propertiesBucket.AddOutput(new OutputParameters()
      {
        Name = "Oscilloscope Serial Number Output",
        NameAbbreviated = "Scope Serial #",
        OutputType = typeof(string).AssemblyQualifiedName,
        ContextName = context,
        ColumnName = "Value"
      });
      propertiesBucket.AddOutput(new OutputParameters()
      {
        Name = "Oscilloscope Calibration Due Date Output",
        NameAbbreviated = "Scope Cal Due Date",
        OutputType = typeof(DateTime).AssemblyQualifiedName,
        ContextName = context,
        ColumnName = "Value"
      });
      propertiesBucket.AddOutput(new OutputParameters()
      {
        Name = "Operator Output",
        NameAbbreviated = "Operator",
        OutputType = typeof(string).AssemblyQualifiedName,
        ContextName = context,
        ColumnName = "Value"
      });

      // Same position and size as the waveform group; the Show methods keep exactly one of the two
      // visible.
      var waveformsOverviewBucketGroup = new BucketGroup
      {
        Name = WaveformsOverviewBucketGroupName,
        Column = 33,
        ColumnSpan = 67,
        Row = 0,
        RowSpan = 100
      };
      bucketGroups.Add(waveformsOverviewBucketGroup);

      // WaveformHistoryBucket plots every waveform fed through the pipeline instead of only the
      // current one, using the same output name as the processed bucket.
      var processedWavesOverviewBucket = new WaveformHistoryBucket();
      waveformsOverviewBucketGroup.AddBucket(processedWavesOverviewBucket);
      // The "S" suffix makes the overview names plural, for example "RAW WAVEFORM" becomes "RAW
      // WAVEFORMS".
      processedWavesOverviewBucket.Name = processedWaveformBucket.Name + "S";
      processedWavesOverviewBucket.PrimaryXAxis.AxisType = AxisType.Time;
      processedWavesOverviewBucket.PrimaryYAxis.AxisType = AxisType.Current;
      processedWavesOverviewBucket.PrimaryYAxis.AllowScalingChoice = true;
      processedWavesOverviewBucket.SecondaryXAxis.IsVisible = false;
      processedWavesOverviewBucket.SecondaryYAxis.IsVisible = false;
      processedWavesOverviewBucket.AddOutput(new OutputParameters()
      {
        Name = "Current Through DUT Output",
        NameAbbreviated = "Current Through DUT",
        OutputType = typeof(Waveform).AssemblyQualifiedName,
        XAxisRank = AxisRank.Primary,
        YAxisRank = AxisRank.Primary,
        ContextName = context
      });

      // History counterpart of the raw bucket, on a voltage axis.
      var rawWavesOverviewBucket = new WaveformHistoryBucket();
      waveformsOverviewBucketGroup.AddBucket(rawWavesOverviewBucket);
      rawWavesOverviewBucket.Name = rawWaveformBucket.Name + "S";
      rawWavesOverviewBucket.PrimaryXAxis.AxisType = AxisType.Time;
      rawWavesOverviewBucket.PrimaryYAxis.AxisType = AxisType.Voltage;
      rawWavesOverviewBucket.PrimaryYAxis.AllowScalingChoice = true;
      rawWavesOverviewBucket.SecondaryXAxis.IsVisible = false;
      rawWavesOverviewBucket.SecondaryYAxis.IsVisible = false;
      rawWavesOverviewBucket.AddOutput(new OutputParameters()
      {
        Name = "Raw Waveform Output",
        NameAbbreviated = "Raw Waveform",
        OutputType = typeof(Waveform).AssemblyQualifiedName,
        XAxisRank = AxisRank.Primary,
        YAxisRank = AxisRank.Primary,
        ContextName = context
      });

      return bucketGroups;
    }

    /// <summary>
    /// Builds the element graph. Each element publishes under its Output.Binding and reads each
    /// input from another binding key, so wiring is by string. The chain runs from raw waveform to
    /// horizontally and vertically zeroed waveform, attenuation scaling, probe conversion to
    /// current, then sampling rate, point count and the signed peak.
    /// </summary>
    protected virtual IEnumerable<Element> GeneratePipelineElements()
    {
      // Output elements for the metadata supplied as initial inputs, so these values reach the
      // properties bucket.
      List<Element> elements = new List<Element>
      {
        WaveAppraiseCalculationManagerExtensions.CreateOutputElement<string>("Standard"),
        WaveAppraiseCalculationManagerExtensions.CreateOutputElement<double>("Signed Voltage"),
        WaveAppraiseCalculationManagerExtensions.CreateOutputElement<double>("Additional Attenuation"),
        WaveAppraiseCalculationManagerExtensions.CreateOutputElement<DateTime>("Date"),
        WaveAppraiseCalculationManagerExtensions.CreateOutputElement<string>("Current Probe Type UI"),
        WaveAppraiseCalculationManagerExtensions.CreateOutputElement<string>("Tester Model"),
        WaveAppraiseCalculationManagerExtensions.CreateOutputElement<string>("Tester Serial Number"),
        WaveAppraiseCalculationManagerExtensions.CreateOutputElement<int>("Oscilloscope Channel"),
        WaveAppraiseCalculationManagerExtensions.CreateOutputElement<string>("Oscilloscope Model"),
        WaveAppraiseCalculationManagerExtensions.CreateOutputElement<string>("Oscilloscope Serial Number"),
        WaveAppraiseCalculationManagerExtensions.CreateOutputElement<DateTime>("Oscilloscope Calibration Due Date"),
        WaveAppraiseCalculationManagerExtensions.CreateOutputElement<string>("Operator")
      };

      // Publishes |Signed Voltage| under "Unsigned Voltage"; -1000 becomes 1000.
      AbsoluteValue unsignedVoltageElement = new AbsoluteValue();
      unsignedVoltageElement.Output.Binding = UnsignedVoltageKey;
      unsignedVoltageElement.FindInput("value").Binding = "Signed Voltage";
      elements.Add(unsignedVoltageElement);

      // The polarity flag is true when the absolute voltage equals the signed voltage. So 1000 and
      // 0 count as positive, while -1000 compares 1000 with -1000 and counts as negative.
      Equal isPositivePolarityElement = new Equal();
      isPositivePolarityElement.Output.Binding = WaveformIsPositivePolarityKey;
      isPositivePolarityElement.FindInput("value1").Binding = unsignedVoltageElement.Output.Binding;
      isPositivePolarityElement.FindInput("value2").Binding = "Signed Voltage";
      elements.Add(isPositivePolarityElement);

      // The multiplier derived from the polarity flag is used twice below: to scale the current
      // waveform and to rescale its peak value.
      PolarityMultiplier polarityMultiplierElement = new PolarityMultiplier();
      polarityMultiplierElement.Output.Binding = "Polarity Multiplier";
      polarityMultiplierElement.FindInput("isPositivePolarity").Binding = isPositivePolarityElement.Output.Binding;
      elements.Add(polarityMultiplierElement);

      elements.Add(WaveAppraiseCalculationManagerExtensions.CreateOutputElement<Waveform>("Raw Waveform"));

      // The same polarity flag tells this element which direction the rising edge goes in the raw
      // waveform.
      MoveRisingEdgeToZero moveRisingEdgeToZeroElement = new MoveRisingEdgeToZero();
      moveRisingEdgeToZeroElement.Output.Binding = HorizontallyZeroedKey;
      moveRisingEdgeToZeroElement.FindInput("input").Binding = "Raw Waveform";
      moveRisingEdgeToZeroElement.FindInput("hasPositiveRisingEdge").Binding = isPositivePolarityElement.Output.Binding;
      elements.Add(moveRisingEdgeToZeroElement);

      // Takes the horizontally zeroed waveform, so the vertical offset is removed after the time
      // shift. The cutoff comes from the "Zero Offset Cutoff Time" binding.
      MoveVerticalOffsetToZero moveVerticalOffsetToZeroElement = new MoveVerticalOffsetToZero();
      moveVerticalOffsetToZeroElement.Output.Binding = VerticallyZeroedKey;
      moveVerticalOffsetToZeroElement.FindInput("input").Binding = moveRisingEdgeToZeroElement.Output.Binding;
      moveVerticalOffsetToZeroElement.FindInput("cutoff").Binding = "Zero Offset Cutoff Time";
      elements.Add(moveVerticalOffsetToZeroElement);

      // Converts the "Additional Attenuation" value, given in dB as the properties bucket shows,
      // into a ratio that can scale a waveform.
      DecibelToVoltageRatio decibelToVoltageRatioElement = new DecibelToVoltageRatio();
      decibelToVoltageRatioElement.Output.Binding = AdditionalAttenuationVoltageRatioKey;
      decibelToVoltageRatioElement.FindInput("decibels").Binding = "Additional Attenuation";
      elements.Add(decibelToVoltageRatioElement);

      // Scales the zeroed waveform by that ratio, before probe conversion, so the current is
      // computed from the attenuation-corrected signal.
      ScaleVertically additionalAttenuationNegatedElement = new ScaleVertically();
      additionalAttenuationNegatedElement.Output.Binding = AdditionalAttenuationNegatedKey;
      additionalAttenuationNegatedElement.FindInput("input").Binding = moveVerticalOffsetToZeroElement.Output.Binding;
      additionalAttenuationNegatedElement.FindInput("scaleFactor").Binding = decibelToVoltageRatioElement.Output.Binding;
      elements.Add(additionalAttenuationNegatedElement);

      // Reads the probe type from "Current Probe Type", the enum's ToString text, and not from the
      // display description.
      CurrentProbe currentThroughDUTElement = new CurrentProbe();
      currentThroughDUTElement.Output.Binding = "Current Through DUT";
      currentThroughDUTElement.FindInput("input").Binding = additionalAttenuationNegatedElement.Output.Binding;
      // Its output is also wrapped as an output element, which is the value the processed waveform
      // buckets plot.
      currentThroughDUTElement.FindInput("currentProbeType").Binding = "Current Probe Type";
      elements.Add(currentThroughDUTElement);
      elements.Add(WaveAppraiseCalculationManagerExtensions.CreateOutputElement<Waveform>(currentThroughDUTElement));

      // Sampling frequency and data point count are both measured on the current waveform, after
      // all scaling.
      var samplingFrequencyElement = new SamplingFrequency();
      samplingFrequencyElement.Output.Binding = SamplingFrequencyKey;
      samplingFrequencyElement.FindInput("input").Binding = currentThroughDUTElement.Output.Binding;
      elements.Add(samplingFrequencyElement);

      elements.Add(WaveAppraiseCalculationManagerExtensions.CreateOutputElement<double>(samplingFrequencyElement));

      var dataPointCountElement = new DataPointCount();
      dataPointCountElement.Output.Binding = DataPointCountKey;
      dataPointCountElement.FindInput("input").Binding = currentThroughDUTElement.Output.Binding;
      elements.Add(dataPointCountElement);

      elements.Add(WaveAppraiseCalculationManagerExtensions.CreateOutputElement<double>(dataPointCountElement));

      // Scaling by the polarity multiplier gives the waveform that Maximum searches, so the peak
      // is found on the polarity-adjusted waveform.
      ScaleVertically scaleByPolarityElement = new ScaleVertically();
      scaleByPolarityElement.Output.Binding = "Current Through DUT Absolute";
      scaleByPolarityElement.FindInput("input").Binding = currentThroughDUTElement.Output.Binding;
      scaleByPolarityElement.FindInput("scaleFactor").Binding = polarityMultiplierElement.Output.Binding;
      elements.Add(scaleByPolarityElement);

      // The resulting data point feeds both the Y value and the X value elements below, so the
      // peak value and its time come from the same point.
      Maximum absoluteMaxDataPoint = new Maximum();
      absoluteMaxDataPoint.Output.Binding = CurrentThroughDUTAbsoluteMaxDataPointKey;
      absoluteMaxDataPoint.FindInput("input").Binding = scaleByPolarityElement.Output.Binding;
      elements.Add(absoluteMaxDataPoint);

      DataPointYValue absoluteMaxValueElement = new DataPointYValue();
      absoluteMaxValueElement.Output.Binding = CurrentThroughDUTAbsoluteMaxValueKey;
      absoluteMaxValueElement.FindInput("point").Binding = absoluteMaxDataPoint.Output.Binding;
      elements.Add(absoluteMaxValueElement);

      // Applies the same multiplier that scaled the waveform before Maximum, turning the peak
      // value back into the signed max value that is published.
      Multiply signedValueElement = new Multiply();
      signedValueElement.Output.Binding = "Current Through DUT Signed Max Value";
      signedValueElement.FindInput("multiplicand1").Binding = absoluteMaxValueElement.Output.Binding;
      signedValueElement.FindInput("multiplicand2").Binding = polarityMultiplierElement.Output.Binding;
      elements.Add(signedValueElement);
      elements.Add(WaveAppraiseCalculationManagerExtensions.CreateOutputElement<double>(signedValueElement));

      // The time of the peak is taken from the scaled waveform's maximum point. Scaling does not
      // move points in time.
      DataPointXValue absoluteMaxTimeElement = new DataPointXValue();
      absoluteMaxTimeElement.Output.Binding = "Current Through DUT Absolute Max Time";
      absoluteMaxTimeElement.FindInput("point").Binding = absoluteMaxDataPoint.Output.Binding;
      elements.Add(absoluteMaxTimeElement);

      // Joins the peak's time with the signed value into one data point, published under
      // CurrentThroughDUTSignedMaxDataPointKey.
      CreateDataPoint signedMaxDataPoint = new CreateDataPoint();
      signedMaxDataPoint.Output.Binding = CurrentThroughDUTSignedMaxDataPointKey;
      signedMaxDataPoint.FindInput("abscissaValue").Binding = absoluteMaxTimeElement.Output.Binding;
      signedMaxDataPoint.FindInput("ordinateValue").Binding = signedValueElement.Output.Binding;
      elements.Add(signedMaxDataPoint);
      elements.Add(WaveAppraiseCalculationManagerExtensions.CreateOutputElement<DataPoint>(signedMaxDataPoint));
      // Subclasses that override this method can call it and append elements bound to the keys
      // created here.
      return elements;
    }
  }
}
