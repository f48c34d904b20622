using System;

namespace GARDENOR.WaveAppraise.Settings
{
  /// <summary>
  /// Export settings: the last folder saved to, and how PDF and text exports are written and
  /// opened.
  /// </summary>
  public class Export : GARDENOR.Framework.Utilities.SettingsCollection
  {
    private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    public string LastSaveDirectory { get; set; }

    public bool PDFAutoOpen { get; set; }

    /// <summary>
    /// .NET numeric format string used for the values in the PDF report tables.
    /// </summary>
    public string PDFNumericFormat { get; set; }

    /// <summary>
    /// Name of a MigraDoc PageFormat value, such as "Letter" or "A4".
    /// </summary>
    public string PDFPageFormat { get; set; }

    public bool TextAutoOpen { get; set; }

    public override void SetDefaults()
    {
      LastSaveDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      PDFAutoOpen = true;
      PDFNumericFormat = "0.###";
      PDFPageFormat = "Letter";
      TextAutoOpen = true;
    }
  }
}
