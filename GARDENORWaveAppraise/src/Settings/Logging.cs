/*
 * Holds the logging settings; SetDefaults sets MaxInstances to 100.
 */
namespace GARDENOR.WaveAppraise.Settings
{
  public class Logging : GARDENOR.Framework.Utilities.SettingsCollection
  {
    private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    public int MaxInstances { get; set; }

    public override void SetDefaults()
    {
      MaxInstances = 100;
    }
  }
}
