namespace GARDENOR.WaveAppraise.Settings
{
  /// <summary>
  /// Defaults handed to the import staging area; it holds no values of its own yet.
  /// </summary>
  public class ImportDefaults : GARDENOR.Framework.Utilities.SettingsCollection
  {
    private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    public override void SetDefaults()
    {
    }
  }
}
