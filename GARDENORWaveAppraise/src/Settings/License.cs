/*
 * Holds the timestamps of the license activation checks.
 */
using System;

namespace GARDENOR.WaveAppraise.Settings
{
  public class License : GARDENOR.Framework.Utilities.SettingsCollection
  {
    private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    public DateTime LastActivationCheck { get; set; }
    public DateTime LastSuccessfulActivationCheck { get; set; }

    /// <summary>
    /// Sets nothing, so both timestamps keep DateTime.MinValue until they are assigned.
    /// </summary>
    public override void SetDefaults()
    {
    }
  }
}
