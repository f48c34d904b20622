/*
 * Header of the settings area. It builds its child pages once from a single Settings object: a CDM
 * page, an HBM page and an import page. Each page gets its part of the settings, this header as
 * its parent and an empty category. The CDM page is the default selection, and MainVM is simply
 * the parent seen as a MainVM.
 */
using GARDENOR.Framework.Extensions;
using GARDENOR.WaveAppraise.Settings;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    public class SettingsHeaderVM : SectionHeaderVM
    {
        public SettingsHeaderVM(Settings.Settings settings, SectionHeaderVM parent, string category) : base(parent, category)
        {
            this.settings = settings;
        }

        public override IEnumerable<SectionBaseVM> SubSections
        {
            get
            {
                // The list is built on first read and then reused, so the child view models and
                // the settings objects they hold live as long as this header.
                if (subSections == null)
                    subSections = new List<SectionBaseVM>
                    {
                        new CDMSettingsVM(settings.CDMJS002Standard, settings.CDMDisplay, this, string.Empty),
                        new HBMSettingsVM(settings.HBM0OhmJS001Standard, settings.HBM500OhmJS001Standard, settings.HBMDisplay, this, string.Empty),
                        new ImportSettingsVM(settings.Import, this, string.Empty)
                    };

                return subSections;
            }
        }
        /// <summary>
        /// A new relative Uri is created on each read; the path is relative to the location the
        /// icon is resolved from.
        /// </summary>
        public override Uri Icon { get { return new Uri("../Styling/Resources/gear.png", UriKind.Relative); } }
        public override PackIconKind? PackIcon { get { return PackIconKind.Settings; } }
        public override string Title { get { return "Settings"; } }
        public override string ToolTip { get { return "Change how WaveAppraise behaves"; } }
        /// <summary>
        /// Is null when the parent is not a MainVM.
        /// </summary>
        public MainVM MainVM { get { return Parent as MainVM; } }

        protected override SectionBaseVM GetDefaultSelectedSection()
        {
            // First would throw if no CDMSettingsVM were present, but the list built in
            // SubSections always contains one.
            return SubSections.First(ss => ss is CDMSettingsVM);
        }

        private IEnumerable<SectionBaseVM> subSections;
        private Settings.Settings settings;

        [SuppressMessage("Microsoft.Design", "CA1053: Static holder types should not have constructors.")]
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
