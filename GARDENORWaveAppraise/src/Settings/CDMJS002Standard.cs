namespace GARDENOR.WaveAppraise.Settings
{
  /// <summary>
  /// Settings of the CDM JS-002 appraisal.
  /// </summary>
  public class CDMJS002Standard : Standard
  {
    private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Oscilloscopes with at least this bandwidth are appraised against the high-bandwidth limits.
    /// </summary>
    public double HighBandwidthThresholdMegahertz { get; set; }

    public int PointsAroundPeakToAverage { get; set; }

    public override void SetDefaults()
    {
      ZeroOffsetCutoffTime = 0.0;
      HighBandwidthThresholdMegahertz = 6000;
      PointsAroundPeakToAverage = 0;
    }
  }
}
