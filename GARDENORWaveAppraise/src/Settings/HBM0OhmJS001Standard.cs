namespace GARDENOR.WaveAppraise.Settings
{
  /// <summary>
  /// Settings of the HBM JS-001 appraisal through a shorting wire (0 ohm). Times are in seconds.
  /// </summary>
  public class HBM0OhmJS001Standard : Standard
  {
    private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Rise time runs between these percentages of the peak current.
    /// </summary>
    public double RiseTimeStartThresholdPercent { get; set; }
    public double RiseTimeStopThresholdPercent { get; set; }

    /// <summary>
    /// Length of the window after the peak through which the peak current curve is fitted.
    /// </summary>
    public double PeakCurrentDerivationOffsetTime { get; set; }

    /// <summary>
    /// When set, samples before the cutoff time are ignored as pre-pulse noise.
    /// </summary>
    public bool CompensateForNoise { get; set; }
    public double CompensateForNoiseCutoffTime { get; set; }

    /// <summary>
    /// When set, a second hump after the first peak (at least the lower cutoff percent of it, and
    /// rising by the increase percent) is taken as the main peak.
    /// </summary>
    public bool FindDoublePeak { get; set; }
    public double DoublePeakPercentIncrease { get; set; }
    public double DoublePeakLowerPercentCutoff { get; set; }

    public override void SetDefaults()
    {
      ZeroOffsetCutoffTime = 0.0;
      RiseTimeStartThresholdPercent = 10;
      RiseTimeStopThresholdPercent = 90;
      PeakCurrentDerivationOffsetTime = 40e-9;
      CompensateForNoise = true;
      CompensateForNoiseCutoffTime = -2e-9;
      FindDoublePeak = false;
      DoublePeakPercentIncrease = 10;
      DoublePeakLowerPercentCutoff = 50;
    }
  }
}
