/*
 * Abstract base for the settings sections that describe standards. ZeroOffsetCutoffTime starts at
 * 0.0 through its initializer, not through SetDefaults.
 */
namespace GARDENOR.WaveAppraise.Settings
{
  public abstract class Standard : GARDENOR.Framework.Utilities.SettingsCollection
  {
    private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    public double ZeroOffsetCutoffTime { get; set; } = 0.0;
  }
}
