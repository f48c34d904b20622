using GARDENOR.WaveAppraise.Import;
using GARDENOR.WaveAppraise.Model;
using GARDENOR.WaveAppraise.Settings;
using log4net;
using MaterialDesignThemes.Wpf;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// Manages logic related to both view rendering as well as the other processes within for Import area.
    /// </summary>
    public class ImportVM : SectionItemVM
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ImportDefaults importDefaults;
        private readonly GARDENOR.WaveAppraise.Settings.Import importSettings;
        private readonly Func<bool> isAllowedToImportFunc;
        private readonly Action<IEnumerable<ImportedWaveform>> finishImportingWaveformsAction;

        private DelegateCommand finishImportingCommand;

        /// <summary>
        /// Constructor for ImportVM - logic manager for import area
        /// </summary>
        /// <param name="importDefaults"> Default options for import attributes. </param>
        /// <param name="importSettings"> An interface for various import options which can be changed. </param>
        /// <param name="isAllowedToImportFunc"> A Func delegate encapsulating boolean on whether import is allowed or is enabled. </param>
        /// <param name="finishImportingWaveformsAction"> An Action to finish importing the waveforms. </param>
        /// <param name="parent"> The parent, within which this component resides. </param>
        /// <param name="category"> The category in which this component is under. </param>
        public ImportVM(ImportDefaults importDefaults, GARDENOR.WaveAppraise.Settings.Import importSettings, Func<bool> isAllowedToImportFunc, Action<IEnumerable<ImportedWaveform>> finishImportingWaveformsAction, SectionHeaderVM parent, string category)
            : base(parent, category)
        {
            this.importDefaults = importDefaults;
            this.importSettings = importSettings;
            this.isAllowedToImportFunc = isAllowedToImportFunc;
            this.finishImportingWaveformsAction = finishImportingWaveformsAction;

            // The staging manager is created from the same settings and defaults this view model
            // holds, so both use one set of import options.
            StagingManagerVM = new StagingManagerVM(this.importSettings, this.importDefaults);
            StagingManagerVM.PropertyChanged += StagingManagerVM_PropertyChanged;

            // This is a little hacky, but serves as a reasonable enough way to update the FinishImportCommand hereafter according to the AllAreReadyForImport property.
            HandleAllAreReadyForImportPropertyChanged();
        }

        /// <summary>
        /// Instance of StagingManagerVM manages the rendering of waveforms on import, ie the side view.
        /// </summary>
        public StagingManagerVM StagingManagerVM { get; private set; }

        /// <summary>
        /// Holds the file path to find the respective Icon
        /// </summary>
        public override Uri Icon => new Uri("../Styling/Resources/import24x24.png", UriKind.Relative);

        /// <summary>
        /// Stores the type of image to use in the GUI, in that case an icon
        /// </summary>
        public override PackIconKind? PackIcon => PackIconKind.PlaylistPlus;

        /// <summary>
        /// Keeps track on whether the state is removable, which ultimately determines on whether the x button should be shown
        /// </summary>
        public override bool IsRemovable => false;

        /// <summary>
        /// Holds the display name for the header
        /// </summary>
        public override string Title => "Import";

        /// <summary>
        /// Holds the text of the tool-tip
        /// </summary>
        public override string ToolTip => "Import your waveforms into WaveAppraise";

        /// <summary>
        /// Instance of DelegateCommand that is used when finish import command is to be invoked, typically by a Button in GUI.
        /// </summary>
        public ICommand FinishImportingCommand
        {
            get
            {
                if (finishImportingCommand == null)
                {
                    finishImportingCommand = new DelegateCommand(() =>
                    {
                        if (finishImportingWaveformsAction != null)
                        {
                            // Generate the final waveform items from the staging manager for export to the final waveform sets.
                            IEnumerable<ImportedWaveform> generatedWaveforms = StagingManagerVM.GenerateFinalWaveforms();
                            // The last open directory is updated only when something was
                            // generated, but the finish action and clearing of staging below still
                            // run with an empty result.
                            if (generatedWaveforms.Any())
                            {
                                // Grab the last open directory prefering archived full path if it's there as the source and then the full path.
                                string lastOpenDirectory = string.IsNullOrWhiteSpace(generatedWaveforms.First().ArchiveFullPathName) ?
                                    Path.GetDirectoryName(generatedWaveforms.First().FullPathName) : Path.GetDirectoryName(generatedWaveforms.First().ArchiveFullPathName);

                                if (!string.IsNullOrWhiteSpace(lastOpenDirectory))
                                {
                                    Logger.Info("Setting the LastOpenDirectory to: " + lastOpenDirectory);
                                    importSettings.LastOpenDirectory = lastOpenDirectory;
                                }
                                else
                                {
                                    Logger.Warn("The last open directory was blank, which is wrong since it should always have a path.");
                                }
                            }

                            // The generated waveforms are handed over before staging is cleared,
                            // so they must not depend on the staging view models after this call.
                            finishImportingWaveformsAction.Invoke(generatedWaveforms);

                            // Empty the staging VMs now that the waveforms have finished importing.
                            StagingManagerVM.CloseAllStagingWaveformVMsCommand.Execute(null);
                        }
                    },
                        CanFinishImportCommandExecute);
                }

                return finishImportingCommand;
            }
        }

        private void StagingManagerVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to AllAreReadyForImport are acted on; any other property change on the
            // staging manager is ignored.
            if (e.PropertyName.Equals(nameof(StagingManagerVM.AllAreReadyForImport)))
            {
                HandleAllAreReadyForImportPropertyChanged();

                // If the user has chosen to bypass the import dialog in the case the waveform is already complete from the source,
                // immediately fire off the finish import execution in that case here.
                if (!importSettings.ShowImportDialogWhenCompleteFromSource && StagingManagerVM.StagingWaveformVMs.Any() && StagingManagerVM.AllAreCompleteFromSource)
                {
                    // Permission is checked here as well, because Execute does not consult
                    // CanExecute.
                    if (isAllowedToImportFunc.Invoke())
                    {
                        Logger.Info("All waveforms are complete from the source, so immediately finishing the import.");
                        FinishImportingCommand.Execute(null);
                    }
                    else
                    {
                        Logger.Warn("Importing waveforms that were complete from the source did not execute because the license is not activated or not genuine");
                    }
                }
            }
        }

        /// <summary>
        /// This refreshes the finish command's enabled state after readiness changes.
        /// </summary>
        private void HandleAllAreReadyForImportPropertyChanged()
        {
            (FinishImportingCommand as DelegateCommand).RaiseCanExecuteChanged();
        }

        private bool CanFinishImportCommandExecute()
        {
            // Both readiness and import permission must hold before the finish button is enabled.
            return StagingManagerVM.AllAreReadyForImport && isAllowedToImportFunc.Invoke();
        }
    }
}
