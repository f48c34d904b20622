/*
 * Defines the root settings object, which owns one instance of each settings section, and the
 * default folder for its file. When given no path, the constructor falls back to the default file.
 * SetDefaults replaces every section with a new instance. SetCalculationDefaults replaces only the
 * standard and display sections and leaves ImportDefaults, Export, Import, License, Window and
 * Logging untouched.
 */
using System;
using GARDENOR.Framework.Utilities;
using System.IO;
using GARDENOR.WaveAppraise.Settings;


namespace GARDENOR.WaveAppraise.Settings
{
  public class Settings : GARDENOR.Framework.Utilities.SettingsManager
  {
    private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    internal static readonly string DefaultSettingsSubdirectory = "WaveAppraise";
    internal static readonly string DefaultSettingsFileName = "Settings.xml";

    /// <summary>
    /// A null, empty or whitespace path becomes the ApplicationData folder combined with
    /// WaveAppraise and Settings.xml.
    /// </summary>
    public Settings(string settingsFullPathName) : base(string.IsNullOrWhiteSpace(settingsFullPathName) ? Path.Combine(SettingsExtensions.DefaultSettingsDirectory, DefaultSettingsFileName) : settingsFullPathName) { }

    public CDMJS002Standard CDMJS002Standard { get; set; }
    public CDMDisplay CDMDisplay { get; set; }
    public HBM0OhmJS001Standard HBM0OhmJS001Standard { get; set; }
    public HBM500OhmJS001Standard HBM500OhmJS001Standard { get; set; }
    public HBMDisplay HBMDisplay { get; set; }
    public ImportDefaults ImportDefaults { get; set; }

    public Export Export { get; set; }
    public Import Import { get; set; }
    public License License { get; set; }
    public Window Window { get; set; }
    public Logging Logging { get; set; }

    public void SetCalculationDefaults()
    {
      CDMJS002Standard = new CDMJS002Standard();
      CDMDisplay = new CDMDisplay();
      HBM0OhmJS001Standard = new HBM0OhmJS001Standard();
      HBM500OhmJS001Standard = new HBM500OhmJS001Standard();
      HBMDisplay = new HBMDisplay();
    }

    public override void SetDefaults()
    {
      // The calculation sections are reset through the same method that can also be called on its
      // own.
      SetCalculationDefaults();
      Export = new Export();
      Import = new Import();
      ImportDefaults = new ImportDefaults();
      License = new License();
      Window = new Window();
      Logging = new Logging();
    }
  }

  public static class SettingsExtensions
  {
    private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Computed on each read, so it follows the current user's ApplicationData folder.
    /// </summary>
    public static string DefaultSettingsDirectory
    {
      get
      {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Settings.DefaultSettingsSubdirectory);
      }
    }
  }
}
