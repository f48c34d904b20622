namespace GARDENOR.WaveAppraise.Settings
{
  /// <summary>
  /// Settings of the HBM JS-001 appraisal through a 500 ohm load.
  /// </summary>
  public class HBM500OhmJS001Standard : Standard
  {
    private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Rise time runs between these percentages of the peak current.
    /// </summary>
    public double RiseTimeStartThresholdPercent { get; set; }
    public double RiseTimeStopThresholdPercent { get; set; }

    public override void SetDefaults()
    {
      ZeroOffsetCutoffTime = 0.0;
      RiseTimeStartThresholdPercent = 10;
      RiseTimeStopThresholdPercent = 90;
    }
  }
}
