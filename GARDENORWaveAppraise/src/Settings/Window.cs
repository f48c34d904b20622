/*
 * Holds the window settings; SetDefaults sets StartMaximized to true.
 */
namespace GARDENOR.WaveAppraise.Settings
{
  public class Window : GARDENOR.Framework.Utilities.SettingsCollection
  {
    private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    public bool StartMaximized { get; set; }

    public override void SetDefaults()
    {
      StartMaximized = true;
    }
  }
}
