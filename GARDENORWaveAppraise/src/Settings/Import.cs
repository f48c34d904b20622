/*
 * Holds the import settings: the last folder opened, whether to show the dialog after importing
 * from a source, and the options for parsing voltages from filenames, together with their
 * defaults.
 */
using System;
using System.Text;


namespace GARDENOR.WaveAppraise.Settings
{
  public class Import : GARDENOR.Framework.Utilities.SettingsCollection
  {
    private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    public string LastOpenDirectory { get; set; }

    public bool ShowImportDialogWhenCompleteFromSource { get; set; }

    public bool AutoParseFilenameVoltages { get; set; }

    public string AutoParseVoltageRegularExpressions { get; set; }

    public override void SetDefaults()
    {
      // Starts in the user's Personal (Documents) folder.
      LastOpenDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

      ShowImportDialogWhenCompleteFromSource = false;

      AutoParseFilenameVoltages = true;

      // AppendLine joins the patterns one per line into a single string. Each pattern captures a
      // number with optional decimals, either followed by a volt or kilovolt suffix or placed
      // after a leading tek, neg, pos or sign prefix.
      StringBuilder sb = new StringBuilder();
      sb.AppendLine(@"([\d]+(?:\.\d+)* *[vV][oO][lL][tT][sS]*)");
      sb.AppendLine(@"([\d]+(?:\.\d+)* *[kK][vV])");
      sb.AppendLine(@"([\d]+(?:\.\d+)* *[kK])");
      sb.AppendLine(@"([\d]+(?:\.\d+)* *[vV])");
      sb.AppendLine(@"^ *[tT][eE][kK] *[\-\+]*([1-9][\d]+(?:\.\d+)*)");
      sb.AppendLine(@"^ *[nN][eE][gG] *([\d]{2,}(?:\.\d+)*)");
      sb.AppendLine(@"^ *[pP][oO][sS] *([\d]{2,}(?:\.\d+)*)");
      sb.AppendLine(@"^ *[\+\-pPnN]?([\d]{2,}(?:\.\d+)*)");
      AutoParseVoltageRegularExpressions = sb.ToString();
    }
  }
}
