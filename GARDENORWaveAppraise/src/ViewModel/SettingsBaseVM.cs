/*
 * Base view model for settings pages. It keeps the settings collections passed to it and can never
 * be removed from its header. Its reset command restores every collection to its defaults and then
 * raises a property change for each public property, so bound controls re-read the reset values.
 */
using GARDENOR.Framework.Utilities;
using GARDENOR.WaveAppraise.Settings;
using Prism.Commands;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Windows.Input;

namespace GARDENOR.WaveAppraise.ViewModel
{
    public abstract class SettingsBaseVM : SectionItemVM
    {
        public SettingsBaseVM(IEnumerable<SettingsCollection> settingsSections, SectionHeaderVM parent, string category) : base(parent, category)
        {
            SettingsSections = settingsSections;
        }

        public override bool IsRemovable
        {
            get { return false; }
        }

        public ICommand ResetSettingsToDefaultCommand
        {
            get
            {
                // The command is built on first access and cached, so every read returns the same
                // instance.
                if (resetSettingsToDefaultCommand == null)
                    resetSettingsToDefaultCommand = new DelegateCommand(() => {
                foreach (SettingsCollection sc in SettingsSections)
                    sc.SetDefaults();
                // GetType returns the runtime subclass, so this covers the subclass's properties
                // as well as the inherited ones.
                PropertyInfo[] subPropInfos = this.GetType().GetProperties();
                foreach (var propInfo in subPropInfos)
                    this.RaisePropertyChanged(propInfo.Name);
            });
                return resetSettingsToDefaultCommand;
            }
        }

        /// <summary>
        /// Is null when the parent is not a SettingsHeaderVM.
        /// </summary>
        protected SettingsHeaderVM SettingsHeaderVM { get { return Parent as SettingsHeaderVM; } }
        protected IEnumerable<SettingsCollection> SettingsSections { get; private set; }

        private DelegateCommand resetSettingsToDefaultCommand;

        [SuppressMessage("Microsoft.Design", "CA1053: Static holder types should not have constructors.")]
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
