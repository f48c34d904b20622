using GARDENOR.Framework.Utilities;
using GARDENOR.WaveAppraise.Settings;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// Manages logic related to assigning Header, Tooltip, and Icon property values. It also interacts with the Settings models for the respective class.
    /// </summary>
    public class ImportSettingsVM : SettingsBaseVM
    {
        /// <summary>
        /// The logger is declared here but nothing in this class writes to it.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Constructor for ImportSettingsVM - general interaction component
        /// </summary>
        /// <param name="importSettings"> Passes an unique instance of import settings </param>
        /// <param name="parent"> Expects an object implementing SectionHeaderVM, which indicates the Parent that owns this object instance. </param>
        /// <param name="category"> The info for the respective category </param>
        public ImportSettingsVM(GARDENOR.WaveAppraise.Settings.Import importSettings, SectionHeaderVM parent, string category) : base(new List<SettingsCollection>() { importSettings }, parent, category)
        {
        }

        /// <summary>
        /// Used typically to bind the UI to individual setting attributes
        /// </summary>
        public GARDENOR.WaveAppraise.Settings.Import ImportSettings => SettingsSections.First(s => s is GARDENOR.WaveAppraise.Settings.Import) as GARDENOR.WaveAppraise.Settings.Import;

        /// <summary>
        /// Holds the file path to find the respective Icon
        /// </summary>
        public override Uri Icon => new Uri("../Styling/Resources/ImportSettings.png", UriKind.Relative);

        /// <summary>
        /// Holds the file type name
        /// </summary>
        public override string Title => "Import";

        /// <summary>
        /// Holds the text of the tool-tip
        /// </summary>
        public override string ToolTip => "Import Settings";

    }
}
