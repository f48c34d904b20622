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
    /// Manages logic related to assigning Header, Tooltip, and Icon property values.
    /// It also interacts with the Settings models for the respective class.
    /// </summary>
    public class HBMSettingsVM : SettingsBaseVM
    {
        /// <summary>
        /// The three accessors below each find their section by type, so the list given to the base
        /// must hold exactly one instance of each type; First throws when one is missing.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Constructor for HBMSettingsVM - general interaction component.
        /// </summary>
        /// <param name="hbm0OhmJS001StandardSettings"> Passes an unique instance of 0 Ohm HBM JS001 standard settings. </param>
        /// <param name="hbm500OhmJS001StandardSettings"> Passes an unique instance of 500 Ohm HBM JS001 standard settings. </param>
        /// <param name="hbmDisplaySettings"> Passes an unique instance of HBM display settings. </param>
        /// <param name="parent"> Expects an object implementing SectionHeaderVM, which indicates the Parent that owns this object instance. </param>
        /// <param name="category"> The info for the respective category. </param>
        public HBMSettingsVM(HBM0OhmJS001Standard hbm0OhmJS001StandardSettings, HBM500OhmJS001Standard hbm500OhmJS001StandardSettings, HBMDisplay hbmDisplaySettings, SectionHeaderVM parent, string category) : base(new List<SettingsCollection>() { hbm0OhmJS001StandardSettings, hbm500OhmJS001StandardSettings, hbmDisplaySettings }, parent, category)
        {
        }

        /// <summary>
        /// Used typically to bind the UI to individual setting attributes.
        /// </summary>
        public HBM0OhmJS001Standard HBM0OhmJS001StandardSettings => SettingsSections.First(s => s is HBM0OhmJS001Standard) as HBM0OhmJS001Standard;

        /// <summary>
        /// Used typically to bind the UI to individual setting attributes.
        /// </summary>
        public HBM500OhmJS001Standard HBM500OhmJS001StandardSettings => SettingsSections.First(s => s is HBM500OhmJS001Standard) as HBM500OhmJS001Standard;

        /// <summary>
        /// Used typically to bind the UI to individual setting attributes.
        /// </summary>
        public HBMDisplay HBMDisplaySettings => SettingsSections.First(s => s is HBMDisplay) as HBMDisplay;

        /// <summary> Getter for the Icon property, which references the resource containing the Icon. </summary>
        public override Uri Icon => new Uri("../Styling/Resources/HBMSettings.png", UriKind.Relative);

        /// <summary> Getter for the Title property, which is for the top header. </summary>
        public override string Title => "HBM";

        /// <summary> Getter for the Tooltip property, which is the text of the tool-tip. </summary>
        public override string ToolTip => "HBM Settings";
    }
}
