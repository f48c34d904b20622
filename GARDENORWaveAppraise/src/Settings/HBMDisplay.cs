namespace GARDENOR.WaveAppraise.Settings
{
  /// <summary>
  /// HBM charts (0 and 500 ohm) show the rising edge and the whole decay.
  /// </summary>
  public class HBMDisplay : Display
  {
    private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    public override void SetDefaults()
    {
      ChartMinimumTime = -20e-9;
      ChartMaximumTime = 500e-9;
    }
  }
}
