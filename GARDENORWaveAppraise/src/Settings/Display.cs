namespace GARDENOR.WaveAppraise.Settings
{
  /// <summary>
  /// Chart settings shared by the waveform displays.
  /// </summary>
  public abstract class Display : GARDENOR.Framework.Utilities.SettingsCollection
  {
    private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Time range in seconds that the processed waveform chart is pinned to; NaN leaves that end
    /// free.
    /// </summary>
    public double ChartMinimumTime { get; set; }
    public double ChartMaximumTime { get; set; }
  }
}
