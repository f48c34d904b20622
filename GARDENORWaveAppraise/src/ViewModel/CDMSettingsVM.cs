/*
 * Groups the CDM JS-002 standard settings and the CDM display settings into one settings page
 * titled CDM, with its own icon and tooltip. The constructor hands both sections to the base as a
 * list. The two typed properties later retrieve them by searching SettingsSections for the
 * matching type.
 */
using GARDENOR.Framework.Utilities;
using GARDENOR.WaveAppraise.Settings;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    public class CDMSettingsVM : SettingsBaseVM
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public CDMSettingsVM(CDMJS002Standard cdmJS002StandardSettings, CDMDisplay cdmDisplaySettings, SectionHeaderVM parent, string category) : base(new List<SettingsCollection>() { cdmJS002StandardSettings, cdmDisplaySettings }, parent, category) { }

        public CDMJS002Standard CDMJS002StandardSettings
        {
            // First throws InvalidOperationException when no section of this type is present. If
            // several match, it returns the earliest one.
            get { return SettingsSections.First(s => s is CDMJS002Standard) as CDMJS002Standard; }
        }

        public CDMDisplay CDMDisplaySettings
        {
            get { return SettingsSections.First(s => s is CDMDisplay) as CDMDisplay; }
        }

        #region Overriden Properties

        public override Uri Icon => new Uri("../Styling/Resources/CDMSettings.png", UriKind.Relative);

        public override string Title => "CDM";

        public override string ToolTip => "CDM Settings";

        #endregion
    }
}
