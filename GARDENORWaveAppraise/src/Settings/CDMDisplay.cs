namespace GARDENOR.WaveAppraise.Settings
{
  /// <summary>
  /// CDM charts show the nanosecond around the discharge and the few after it.
  /// </summary>
  public class CDMDisplay : Display
  {
    private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    public override void SetDefaults()
    {
      ChartMinimumTime = -1e-9;
      ChartMaximumTime = 4e-9;
    }
  }
}
