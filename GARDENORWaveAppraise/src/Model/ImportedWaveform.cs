/*
 * Represents one imported waveform file: either the parsed Waveform or the Exception raised while
 * importing it, plus the file path, an optional archive path and bindable measurement metadata.
 * Both public constructors chain to the private one, so the paths are always set, and then store
 * only their own payload, leaving the other one null. The metadata properties go through
 * SetProperty, so each change raises PropertyChanged for bound views. SetSamplingRateGigasamples
 * replaces RawWaveform with a copy whose time axis is rebuilt from a given rate.
 */
using System;
using System.Collections.Generic;
using GARDENOR.Math;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Extensions;
using Prism.Mvvm;

namespace GARDENOR.WaveAppraise.Model
{
  public class ImportedWaveform : BindableBase
  {
    private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Used for a successful import. Exception stays null, and that is the condition the set and
    /// collection filters check before accepting the waveform.
    /// </summary>
    public ImportedWaveform(Waveform rawWaveform, string fullPathName, string archiveFullPathName = null) : this(fullPathName, archiveFullPathName)
    {
      RawWaveform = rawWaveform;
    }
    /// <summary>
    /// Used for a failed import. RawWaveform stays null, so code that reads samples must not be
    /// called on this instance.
    /// </summary>
    public ImportedWaveform(Exception exception, string fullPathName, string archiveFullPathName = null) : this(fullPathName, archiveFullPathName)
    {
      Exception = exception;
    }
    private ImportedWaveform(string fullPathName, string archiveFullPathName)
    {
      FullPathName = fullPathName;
      ArchiveFullPathName = archiveFullPathName;
    }

    private WaveformType type = WaveformType.Unknown;
    public WaveformType Type { get { return type; } set { SetProperty(ref type, value); } }

    private double attenuation = 0.0;
    public double Attenuation { get { return attenuation; } set { SetProperty(ref attenuation, value); } }

    private DUTType dut = DUTType.Unknown;
    public DUTType DUT { get { return dut; } set { SetProperty(ref dut, value); } }

    private double voltage = 0;
    public double Voltage { get { return voltage; } set { SetProperty(ref voltage, value); } }

    private CurrentProbeType currentProbe = CurrentProbeType.Unknown;
    public CurrentProbeType CurrentProbe { get { return currentProbe; } set { SetProperty(ref currentProbe, value); } }

    /// <summary>
    /// Both pulse fields start at 1, so a waveform with no pulse metadata reads as pulse 1 of 1.
    /// </summary>
    private int pulseCount = 1;
    public int PulseCount { get { return pulseCount; } set { SetProperty(ref pulseCount, value); } }

    private int pulseNumber = 1;
    public int PulseNumber { get { return pulseNumber; } set { SetProperty(ref pulseNumber, value); } }



    private DateTime date = DateTime.MinValue;
    public DateTime Date { get { return date; } set { SetProperty(ref date, value); } }

    private string testerModel = string.Empty;
    public string TesterModel { get { return testerModel; } set { SetProperty(ref testerModel, value); } }

    private string testerSerialNumber = string.Empty;
    public string TesterSerialNumber { get { return testerSerialNumber; } set { SetProperty(ref testerSerialNumber, value); } }

    private int oscilloscopeChannel = 0;
    public int OscilloscopeChannel { get { return oscilloscopeChannel; } set { SetProperty(ref oscilloscopeChannel, value); } }

    private int oscilloscopeBandwidthMegahertz = 0;
    public int OscilloscopeBandwidthMegahertz { get { return oscilloscopeBandwidthMegahertz; } set { SetProperty(ref oscilloscopeBandwidthMegahertz, value); } }

    private string oscilloscopeModel = string.Empty;
    public string OscilloscopeModel { get { return oscilloscopeModel; } set { SetProperty(ref oscilloscopeModel, value); } }

    private string oscilloscopeSerialNumber = string.Empty;
    public string OscilloscopeSerialNumber { get { return oscilloscopeSerialNumber; } set { SetProperty(ref oscilloscopeSerialNumber, value); } }

    private DateTime oscilloscopeCalibrationDueDate = DateTime.MinValue;
    public DateTime OscilloscopeCalibrationDueDate { get { return oscilloscopeCalibrationDueDate; } set { SetProperty(ref oscilloscopeCalibrationDueDate, value); } }



    private string cdmHead = "NA";
    public string CDMHead { get { return cdmHead; } set { SetProperty(ref cdmHead, value); } }

    private string operatorStore = string.Empty;
    public string Operator { get { return operatorStore; } set { SetProperty(ref operatorStore, value); } }

    public Exception Exception { get; private set; }
    public Waveform RawWaveform { get; private set; }
    public string FullPathName { get; private set; }
    public string ArchiveFullPathName { get; private set; }

    // use this when processing imported waveform pipelines
    public IDictionary<string, object> PipelineOutputCache { get; set; }

    /// <summary>
    /// Keeps the inherited reference equality. Contains and Distinct in
    /// ImportedWaveformSet.AddWaveforms therefore treat two objects loaded from the same file as
    /// different waveforms.
    /// </summary>
    public override bool Equals(object obj)
    {
      return base.Equals(obj);
    }
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <summary>
    /// Rebuilds the time axis from the given rate, keeping each Y value and discarding the original
    /// times, so the first sample lands at 0. For 2.5 GS/s the step is 1 / 2.5e9 = 0.4 ns, which
    /// gives times 0, 0.4 ns, 0.8 ns and so on. Requires RawWaveform, which a waveform built from
    /// an Exception does not have.
    /// </summary>
    internal void SetSamplingRateGigasamples(double samplingRateGigasamples)
    {
      // Rejects values that would make the step infinite, negative or NaN; zero would divide to
      // infinity.
      if (samplingRateGigasamples <= 0 || double.IsNaN(samplingRateGigasamples) || double.IsInfinity(samplingRateGigasamples))
      {
        throw new ArgumentOutOfRangeException(nameof(samplingRateGigasamples), "The sampling rate must be greater than 0, and not infinity or NaN");
      }

      List<Tuple<double, double>> newDataPoints = new List<Tuple<double, double>>();
      double newSamplingTimeSeconds = 1 / (samplingRateGigasamples * 1e9);
      // Counted as a double so the multiplication below stays in floating point.
      double index = 0;
      foreach (Tuple<double, double> dataPoint in RawWaveform.DataPoints)
      {
        newDataPoints.Add(new Tuple<double, double>(newSamplingTimeSeconds * index, dataPoint.Item2));
        index++;
      }

      // A new Waveform replaces the old one and keeps its Y-axis type.
      RawWaveform = new Waveform(newDataPoints, RawWaveform.Item2AxisType);
    }

  }
}
