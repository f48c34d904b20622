/*
 * Builds the root of a tree of section view models. It loads settings from a path, creates a
 * license manager, and assembles a fixed list of sections: welcome, help, import, export and four
 * waveform collections. The order of that list drives default selection and navigation. Imported
 * waveforms flow from the import section through InsertWaveformsIntoCollections into every
 * waveform collection, and the first collection that grows becomes selected. Dialogs raised
 * anywhere in the tree travel up through SectionBaseVM.ShowDialogVM to this root, which exposes
 * the current one as DialogVM. HandleAfterInitializing is a separate step after construction that
 * chooses between the registration dialog and an auto-import; Dispose saves the settings.
 */
namespace GARDENOR.WaveAppraise.ViewModel {
    using GARDENOR.Framework;
    using GARDENOR.Framework.Extensions;
    using GARDENOR.Framework.Utilities;
    using GARDENOR.WaveAppraise.Licensing;
    using GARDENOR.WaveAppraise.Logging;
    using GARDENOR.WaveAppraise.Model;
    using GARDENOR.WaveAppraise.Properties;
    using GARDENOR.WaveAppraise.Settings;
    using GARDENOR.WaveAppraise.Updates;
    using Ionic.Zip;
    using log4net;
    using LicenseSpot.Framework;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Xml;
    using Microsoft.Win32;
    using MaterialDesignThemes.Wpf;
    using Prism.Commands;
    using Prism.Mvvm;

    public class MainVM : SectionHeaderVM, IDisposable
    {
        /// <summary>
        /// One log4net logger per class, named after the declaring type found through reflection,
        /// so log lines show which view model wrote them.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Assigned once in the settings-path constructor and never changed afterwards; the order
        /// of its entries decides which collection InsertWaveformsIntoCollections navigates to.
        /// </summary>
        private readonly IEnumerable<SectionBaseVM> subSections;
        /// <summary>
        /// Created on the first read of SettingsSection and reused afterwards; it is not part of
        /// subSections.
        /// </summary>
        private SettingsHeaderVM settingsHeaderVM;
        private LicenseManagerBase licenseManager;
        /// <summary>
        /// Guards Dispose(bool) so the settings are saved at most once, however many times Dispose
        /// is called.
        /// </summary>
        private bool isDisposed = false;
        private DialogVM dialogVM;
        private bool isWaveformTypesHamburgerMenuPinned = false;
        private bool isMouseOverWaveformTypesHamburgerMenu = false;
        /// <summary>
        /// Set while the Settings section is selected and cleared on the first navigation
        /// elsewhere, which triggers one reprocessing of all waveform collections.
        /// </summary>
        private bool settingsIsSelected = false;
        private ICommand navigateToPremiumInformationCommand;
        private ICommand waveformTypesHamburgerMenuEnterCommand;
        private ICommand waveformTypesHamburgerMenuLeaveCommand;
        private ICommand showSampleDataCommand;
        /// <summary>
        /// A separate import view model built by the ShowSampleDataCommand getter; it uses fresh
        /// default import settings and always permits importing, so it does not share state with
        /// the main ImportVM in subSections.
        /// </summary>
        private ImportVM sampleDataImportVM;

        /// <summary>
        /// Only the base constructor runs here, so Settings, the license manager and the
        /// sub-section list are not set up.
        /// </summary>
        public MainVM() : base(null, string.Empty)
        {
        }

        public MainVM(string settingsFullPathName) : base(null, string.Empty)
        {
            // Settings must exist first: the license manager, every sub-section and the log
            // culling below all read from it.
            Settings = new Settings(settingsFullPathName);
            try
            {
                // The LicenseUpdated subscription keeps the license-derived properties and the
                // filename-voltage parsing flag in step with later license changes.
                licenseManager = new LicenseManager(Settings.License);
                licenseManager.LicenseUpdated += LicenseManager_LicenseUpdated;
            }
            catch (Exception ex)
            {
                Logger.Error("An unexpected exception occurred while connecting to the License service", ex);
            }

            // For any tier that is not premium, the calculation settings are reset to their
            // defaults, so stored custom calculation values only take effect for premium licenses.
            if (LicenseIsPremiumTier == false)
            {
                Logger.Debug("Since the license does not allow settings editing, reset all calculation settings to defaults.");
                Settings.SetCalculationDefaults();
            }

            // Assigned inside the list initializer below so that its news text can be prefixed
            // after the list is built, without searching SubSections for it.
            WelcomeVM welcomeVM = null;

            // Order matters: GetDefaultSelectedSection finds the WelcomeVM here, the premium
            // command finds the HelpVM, AutoImportFile finds the ImportVM, and the four waveform
            // collections are offered new waveforms in this order. The ImportVM permission lambda
            // is evaluated on each use. It allows importing only when a license manager exists, is
            // activated, is not NotGenuine (so InternetError passes) and is not a demo tier.
            subSections = new List<SectionBaseVM>
                              {
                                  (welcomeVM = new WelcomeVM(this, string.Empty)),
                                  new HelpVM(this, licenseManager, string.Empty),
                                  new ImportVM(Settings.ImportDefaults, Settings.Import, () => this.licenseManager != null && this.licenseManager.IsActivated && this.licenseManager.GenuineStatus() != GenuineResult.NotGenuine && this.licenseManager.LicenseType.IsDemoTier() == false, this.InsertWaveformsIntoCollections, this, string.Empty), 
                                  new ExportHeaderVM(this, string.Empty),
                                  new CDMSmallTargetWaveformCollectionVM(Settings.CDMJS002Standard, Settings.CDMDisplay, this, "CDM"),
                                  new CDMLargeTargetWaveformCollectionVM(Settings.CDMJS002Standard, Settings.CDMDisplay, this, "CDM"),
                                  new HBM0OhmWaveformCollectionVM(Settings.HBM0OhmJS001Standard, Settings.HBMDisplay, this, "HBM"),
                                  new HBM500OhmWaveformCollectionVM(Settings.HBM500OhmJS001Standard, Settings.HBMDisplay, this, "HBM"),
                              };

            // Runs synchronously during construction. A null result is treated as a failed check,
            // and each of the three outcomes puts a status line and a blank line in front of the
            // existing welcome news.
            var updateInfo = UpdateExtensions.RetrieveLatestVersionInfoFromGARDENOR();
            if (updateInfo != null)
            {
                if (updateInfo.UpToDate == true)
                {
                    welcomeVM.LatestNews = "Your version of Wave Appraise is up to date." + Environment.NewLine + Environment.NewLine + welcomeVM.LatestNews;
                }
                else
                {
                    welcomeVM.LatestNews = "A newer version of Wave Appraise v" + updateInfo.CurrentVersion + " (" + updateInfo.CurrentVersionReleaseDate + ") is available. Contact GARDENOR for the update." + Environment.NewLine + Environment.NewLine + welcomeVM.LatestNews;
                }
            }
            else
            {
                welcomeVM.LatestNews = "There was a problem checking for new versions of Wave Appraise." + Environment.NewLine + Environment.NewLine + welcomeVM.LatestNews;
            }

            // Passes the configured maximum number of log instances to the culling helper once per
            // construction.
            LoggingExtensions.CullOverflowLogs(Settings.Logging.MaxInstances);
        }

        /// <summary>
        /// Holds the eight sections built in the constructor; the settings section is reached
        /// through SettingsSection instead.
        /// </summary>
        public override IEnumerable<SectionBaseVM> SubSections => subSections;

        public SettingsHeaderVM SettingsSection
        {
            get
            {
                if (settingsHeaderVM == null)
                {
                    settingsHeaderVM = new SettingsHeaderVM(Settings, this, string.Empty);
                }

                return settingsHeaderVM;
            }
        }

        /// <summary>
        /// Builds a new list on every read, so callers get a snapshot of the collections' models in
        /// SubSections order.
        /// </summary>
        public IEnumerable<ImportedWaveformCollection> WaveformCollections => WaveformCollectionVMs.Select(wcvm => wcvm.ImportedWaveformCollection).ToList();

        /// <summary>
        /// Filters SubSections by type and keeps their order: CDM small, CDM large, HBM 0-ohm, then
        /// HBM 500-ohm. The result is a fresh list on each call.
        /// </summary>
        public IEnumerable<WaveformCollectionVM> WaveformCollectionVMs
        {
            get
            {
                var ret = new List<WaveformCollectionVM>();
                foreach (SectionBaseVM sbvm in this.SubSections)
                {
                    if (sbvm is WaveformCollectionVM)
                    {
                        ret.Add(sbvm as WaveformCollectionVM);
                    }
                }

                return ret;
            }
        }

        public override Uri Icon => null;

        public override string Title => "WaveAppraise";

        public override string ToolTip => string.Empty;

        public bool IsWaveformTypesHamburgerMenuPinned
        {
            get
            {
                return isWaveformTypesHamburgerMenuPinned;
            }

            set
            {
                SetProperty(ref isWaveformTypesHamburgerMenuPinned, value);
            }
        }

        /// <summary>
        /// Written by the enter and leave commands below; each write is also logged at debug level.
        /// </summary>
        public bool IsMouseOverWaveformTypesHamburgerMenu
        {
            get
            {
                return isMouseOverWaveformTypesHamburgerMenu;
            }

            set
            {
                SetProperty(ref isMouseOverWaveformTypesHamburgerMenu, value);
                Logger.Debug("IsMouseOverWaveformTypesHamburgerMenu: " + value);
            }
        }

        public Settings Settings { get; private set; }

        /// <summary>
        /// The setter is private; dialogs arrive through the ShowDialogVM override, which is where
        /// any section in the tree ends up when it shows a dialog.
        /// </summary>
        public DialogVM DialogVM
        {
            get
            {
                return dialogVM;
            }

            private set
            {
                // Logs the dialog's title and type, or NULL when the dialog is cleared.
                Logger.Info("Setting the Dialog to: " + (value != null ? value.Title + " (" + value.ToString() + ")" : "NULL"));
                SetProperty(ref dialogVM, value);
            }
        }

        /// <summary>
        /// Both license properties are computed from the license manager on each read, so they have
        /// no backing field and LicenseManager_LicenseUpdated raises their change notifications by
        /// hand.
        /// </summary>
        public LicenseType LicenseType => licenseManager.LicenseType;

        public bool LicenseIsPremiumTier => this.LicenseType.IsPremiumTier();

        /// <summary>
        /// This command and the two below are created on the first read and cached, so bindings
        /// always receive the same instance.
        /// </summary>
        public ICommand NavigateToPremiumInformationCommand
        {
            get
            {
                if (navigateToPremiumInformationCommand == null)
                {
                    navigateToPremiumInformationCommand = new DelegateCommand(() =>
                    {
                        // Selects the first HelpVM in SubSections, which the constructor always
                        // adds.
                        SelectedSection = this.SubSections.First(ss => ss is HelpVM);
                    });
                }

                return navigateToPremiumInformationCommand;
            }
        }

        public ICommand WaveformTypesHamburgerMenuEnterCommand
        {
            get
            {
                if (waveformTypesHamburgerMenuEnterCommand == null)
                {
                    waveformTypesHamburgerMenuEnterCommand = new DelegateCommand(() =>
                    {
                        this.IsMouseOverWaveformTypesHamburgerMenu = true;
                    });
                }

                return waveformTypesHamburgerMenuEnterCommand;
            }
        }

        public ICommand WaveformTypesHamburgerMenuLeaveCommand
        {
            get
            {
                if (waveformTypesHamburgerMenuLeaveCommand == null)
                {
                    waveformTypesHamburgerMenuLeaveCommand = new DelegateCommand(() =>
                    {
                        this.IsMouseOverWaveformTypesHamburgerMenu = false;
                    });
                }

                return waveformTypesHamburgerMenuLeaveCommand;
            }
        }

        public ICommand ShowSampleDataCommand
        {
            get
            {
                if (showSampleDataCommand == null)
                {
                    // The sample-data importer uses new default import settings and a permission
                    // check that always returns true, so sample data can be opened whatever the
                    // license state. It still hands results to InsertWaveformsIntoCollections, so
                    // samples land in the main collections.
                    sampleDataImportVM = new ImportVM(
                        new GARDENOR.WaveAppraise.Settings.ImportDefaults(),
                        new GARDENOR.WaveAppraise.Settings.Import(),
                        () => true,
                        this.InsertWaveformsIntoCollections,
                        this,
                        string.Empty);

                    // The parameter is trimmed and compared case-insensitively, so " hbm500 "
                    // selects the HBM 500-ohm sample. An unknown value leaves the file name empty,
                    // which skips all file work below.
                    showSampleDataCommand = new DelegateCommand<string>((wfmAndDut) =>
                    {
                        byte[] zipBytes = null;
                        string sampleDataFileName = string.Empty;

                        if (wfmAndDut.Trim().Equals("CDMLarge", StringComparison.InvariantCultureIgnoreCase))
                        {
                            Logger.Info("Showing Sample Data for CDM Large Target");
                            zipBytes = Resources.SampleDataCDMLarge;
                            sampleDataFileName = "SampleDataCDMLarge.zip";
                        }
                        else if (wfmAndDut.Trim().Equals("CDMSmall", StringComparison.InvariantCultureIgnoreCase))
                        {
                            Logger.Info("Showing Sample Data for CDM Small Target");
                            zipBytes = Resources.SampleDataCDMSmall;
                            sampleDataFileName = "SampleDataCDMSmall.zip";
                        }
                        else if (wfmAndDut.Trim().Equals("HBM0", StringComparison.InvariantCultureIgnoreCase))
                        {
                            Logger.Info("Showing Sample Data for HBM 0-Ohm");
                            zipBytes = Resources.SampleDataHBM0;
                            sampleDataFileName = "SampleDataHBM0.zip";
                        }
                        else if (wfmAndDut.Trim().Equals("HBM500", StringComparison.InvariantCultureIgnoreCase))
                        {
                            Logger.Info("Showing Sample Data for HBM 500-Ohm");
                            zipBytes = Resources.SampleDataHBM500;
                            sampleDataFileName = "SampleDataHBM500.zip";
                        }
                        else
                        {
                            Logger.Warn("Could not show sample data for the unknown type: " + wfmAndDut);
                        }
                        
                        if (string.IsNullOrWhiteSpace(sampleDataFileName) == false)
                        {
                            // The zip is written to a temp folder under the roaming
                            // application-data directory, which is created on first use.
                            string tempPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "temp");

                            if (Directory.Exists(tempPath) == false)
                            {
                                Directory.CreateDirectory(tempPath);
                            }

                            string sampleDataFileFullPathName = Path.Combine(tempPath, sampleDataFileName);

                            // Any earlier copy is deleted, so the file on disk holds exactly the
                            // embedded bytes chosen in this call.
                            if (File.Exists(sampleDataFileFullPathName))
                            {
                                Logger.Debug("Sample Data file already exists, deleting it now...");
                                File.Delete(sampleDataFileFullPathName);
                            }
                        
                            File.WriteAllBytes(sampleDataFileFullPathName, zipBytes);
                            // Opening the file through the staging manager of the sample importer
                            // routes the waveforms through the same import pipeline as user files.
                            sampleDataImportVM.StagingManagerVM.OpenWaveformsFromFiles(new List<string>() { sampleDataFileFullPathName });
                        }
                    });
                }

                return showSampleDataCommand;
            }
        }

        /// <summary>
        /// Decides between the registration dialog and an auto-import. NotGenuine with an offline
        /// Free license returns without either. NotGenuine with an offline license of another type,
        /// or online without a revert, shows the dialog. A successful revert to Free re-runs this
        /// method and returns. InternetError is accepted as licensed. Genuine counts as licensed
        /// only when the computer is activated. Any other status shows the dialog.
        /// </summary>
        public void HandleAfterInitializing(string autoImportFullPathName)
        {
            // Starts as unlicensed, so every path that does not clear it ends in the registration
            // dialog.
            bool licenseEffectivellyUnlicensed = true;

            switch (licenseManager.GenuineStatus())
            {
                case GenuineResult.NotGenuine:
                    if (this.licenseManager.UseOfflineLicense())
                    {
                        if (licenseManager.LicenseType == LicenseType.Free)
                        {
                            Logger.Info("Since an offline license is being used, FREE tier is set.");
                            return; // we dont want to show the registration dialog or auto-import
                        }
                    }
                    else
                    {
                        if (this.licenseManager.RevertToFreeIfSubscriptionExpired())
                        {
                            // The recursive call re-reads GenuineStatus after the revert and does
                            // all the remaining work, which is why this call returns immediately
                            // afterwards.
                            this.HandleAfterInitializing(autoImportFullPathName);
                            return; // we dont want to show the registration dialog or auto-import
                        }
                        else
                        {
                            Logger.Info("The license is not valid or does not exist.");
                        }
                    }

                    break;

                case GenuineResult.InternetError:
                    Logger.Warn("License could not be verified online, but local license is valid.");
                    licenseEffectivellyUnlicensed = false;
                    break;

                case GenuineResult.Genuine:
                    Logger.Info("License has been verified online and is valid.");
                    if (this.licenseManager.IsActivated)
                    {
                        Logger.Info("This computer has been activated with a valid License.");
                        licenseEffectivellyUnlicensed = false; // no need to regigster, except if the license expired
                    }

                    break;

                default:
                    break;
            }

            if (licenseEffectivellyUnlicensed)
            {
                Logger.Info("Showing the Registration Dialog...");
                this.ShowRegistrationDialogVM();
            }
            else
            {
                // AutoImportFile repeats its own activation and genuineness check; an empty path
                // makes it do nothing.
                this.AutoImportFile(autoImportFullPathName);
            }
        }

        /// <summary>
        /// Asks for a zip path in the user's documents folder. The suggested name carries a
        /// timestamp in invariant culture, formatted as year-month-day, a hyphen, then
        /// hour-minute-second. The report is only generated when the dialog returns true and a
        /// non-blank name was chosen; cancelling or closing the dialog does nothing.
        /// </summary>
        public void HandleGenerateErrorReportCommand()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.DefaultExt = "zip";
            dialog.Filter = "Zip file (*.zip)|*.zip";
            dialog.FileName = "WaveAppraise Error Report " + DateTime.Now.ToStringInvariantCulture("yyyyMMdd-HHmmss") + ".zip";
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            bool? dialogResult = dialog.ShowDialog();

            if (dialogResult.HasValue && dialogResult.Value == true)
            {
                if (string.IsNullOrWhiteSpace(dialog.FileName) == false)
                {
                    SaveErrorReport(dialog.FileName);
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Returns the WelcomeVM; First would throw if SubSections had none, but the constructor
        /// always adds one.
        /// </summary>
        protected override SectionBaseVM GetDefaultSelectedSection() => SubSections.First(ss => ss is WelcomeVM);

        /// <summary>
        /// This root has no Parent, so this override ends the upward chain started in
        /// SectionBaseVM.ShowDialogVM and publishes the dialog through the bindable DialogVM
        /// property.
        /// </summary>
        protected override void ShowDialogVM(DialogVM dialogVM)
        {
            this.DialogVM = dialogVM;
        }

        /// <summary>
        /// The base handling runs first so that SelectedSection reflects the new choice before it
        /// is inspected here.
        /// </summary>
        protected override void HandleDescendentWasSelected(List<SectionHeaderVM> descendants)
        {
            base.HandleDescendentWasSelected(descendants);

            // While the settings section stays selected, nothing is reprocessed; the flag only
            // records that it was visited.
            if (this.SelectedSection is SettingsHeaderVM)
            {
                this.settingsIsSelected = true;
                return;
            }

            // Reprocess waveforms when navigating out of the Settings section!
            if (this.settingsIsSelected)
            {
                // Every waveform collection is reprocessed once, and the flag is cleared first
                // within this branch, so the next selection outside settings does not reprocess
                // again.
                Logger.Info("The settings page was visited, so all waveforms are being reprocessed in case a settings was changed.");
                this.settingsIsSelected = false;
                foreach (SectionBaseVM sbvm in this.SubSections)
                {
                    if (sbvm is WaveformCollectionVM)
                    {
                        (sbvm as WaveformCollectionVM).ReprocessImportedWaveforms();
                    }
                }
            }
        }

        /// <summary>
        /// With disposing true the settings are written back once; with false only the disposed
        /// flag is set. Either way, later calls do nothing.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    if (this.Settings != null)
                    {
                        this.Settings.Save();
                    }
                }

                this.isDisposed = true;
                Logger.Info("Dispose complete.");
            }
        }

        private void ShowRegistrationDialogVM()
        {
            // The cast yields the DelegateCommand<string> that the ShowSampleDataCommand getter
            // creates, so the registration dialog can offer sample data; its completion is routed
            // to HandleRegistrationDialogVMComplete.
            var registrationDialogVM = new RegistrationDialogVM(licenseManager, this.ShowSampleDataCommand as DelegateCommand<string>, new List<Action<DialogResult, DialogVM>> { this.HandleRegistrationDialogVMComplete });
            Logger.Info("Showing the RegistrationDialogVM...");
            ShowDialogVM(registrationDialogVM);
        }

        /// <summary>
        /// Only Abort, the dialog's Exit choice, shuts the application down; any other result
        /// leaves it running.
        /// </summary>
        private void HandleRegistrationDialogVMComplete(DialogResult dialogResult, DialogVM dialogVM)
        {
            if (dialogResult == DialogResult.Abort)
            {
                Logger.Info("User clicked 'Exit' on the Registration dialog, so quitting now.");
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Shows a progress dialog and builds the zip on a background task. The task adds, in
        /// order: the logs folder, a fixed license data folder under ProgramData, the settings
        /// file, the ipconfig /all output and the Application event log errors as XML. Cancel is
        /// checked before the first three steps and before saving. A cancelled run therefore never
        /// writes the file, though the ipconfig and event log steps still run.
        /// </summary>
        private void SaveErrorReport(string fullPathName)
        {
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

            // Only a Cancel result trips the token; the Ok result sent from the finally block
            // below leaves it untouched.
            Action<DialogResult, DialogVM> cancelAction = (dialogResult, dialogVM) =>
                {
                    if (dialogResult == DialogResult.Cancel)
                    {
                        cancellationTokenSource.Cancel();
                    }
                };

            var inProgressDialogVM = new InProgressDialogVM(
                "Saving Error Report",
                "An error report is being generated, please wait...",
                new List<Action<DialogResult, DialogVM>> { cancelAction });

            Task.Factory.StartNew(() =>
                                      {
                                          try
                                          {
                                              using (ZipFile zip = new ZipFile())
                                              {
                                                  if (!cancellationTokenSource.IsCancellationRequested)
                                                  {
                                                      string logsPath = Path.Combine(SettingsExtensions.DefaultSettingsDirectory, "Logs");
                                                      if (Directory.Exists(logsPath))
                                                      {
                                                          // Stored under a Logs folder inside the archive, so
                                                          // the log files keep their relative layout.
                                                          zip.AddDirectory(logsPath, @"\Logs\");
                                                      }
                                                      else
                                                      {
                                                          Logger.Warn("The Logs path could not be found: " + logsPath);
                                                      }
                                                  }

                                                  if (!cancellationTokenSource.IsCancellationRequested)
                                                  {
                                                      string licensePath = @"C:\ProgramData\IPManager\";
                                                      if (Directory.Exists(licensePath))
                                                      {
                                                          // The license folder is stored in the archive under
                                                          // its own folder name; a missing folder only logs a
                                                          // warning.
                                                          zip.AddDirectory(licensePath, @"\IPManager\");
                                                      }
                                                      else
                                                      {
                                                          Logger.Warn("The License path could not be found: " + licensePath);
                                                      }
                                                  }

                                                  if (!cancellationTokenSource.IsCancellationRequested)
                                                  {
                                                      string settingsFullPathName = Path.Combine(SettingsExtensions.DefaultSettingsDirectory, Settings.DefaultSettingsFileName);
                                                      if (File.Exists(settingsFullPathName))
                                                      {
                                                          // An empty archive directory puts the settings file
                                                          // at the zip's root; if the file does not exist it
                                                          // is silently left out.
                                                          zip.AddFile(settingsFullPathName, string.Empty);
                                                      }
                                                  }

                                                  var ipconfig = ShellExtensions.ExecuteCommandSync("ipconfig /all");
                                                  // The command's text output becomes an archive
                                                  // entry, with no file written to disk.
                                                  zip.AddEntry("ipconfig.txt", ipconfig);

                                                  // FirstOrDefault returns null when no log is named
                                                  // "Application", and the next line then reads
                                                  // Entries from it. Any exception this raises is
                                                  // caught below, logged and shown to the user.
                                                  EventLog eventLog = EventLog.GetEventLogs().FirstOrDefault(l => l.Log.Equals("Application"));
                                                  // Only Error entries are kept, newest first, so the
                                                  // XML begins with the most recent failures.
                                                  var eventErrorLogEntries = eventLog.Entries.Cast<EventLogEntry>().Where(entry => entry.EntryType == EventLogEntryType.Error).OrderByDescending(entry => entry.TimeGenerated);

                                                  using (var memoryStream = new MemoryStream())
                                                  {
                                                      using (var streamWriter = new StreamWriter(memoryStream))
                                                      {
                                                          using (var xmlWriter = new XmlTextWriter(streamWriter))
                                                          {
                                                              xmlWriter.Formatting = Formatting.Indented;
                                                              xmlWriter.Indentation = 2;
                                                              xmlWriter.WriteStartDocument();
                                                              xmlWriter.WriteStartElement("EventLogEntries");

                                                              foreach (var evle in eventErrorLogEntries)
                                                              {
                                                                  xmlWriter.WriteStartElement("EventLogEntry");
                                                                  xmlWriter.WriteElementString("Source", evle.Source.ToStringInvariantCulture());
                                                                  xmlWriter.WriteElementString("TimeGenerated", evle.TimeGenerated.ToStringInvariantCulture());
                                                                  xmlWriter.WriteElementString("InstanceID", evle.InstanceId.ToStringInvariantCulture());
                                                                  xmlWriter.WriteElementString("Message", evle.Message.ToStringInvariantCulture());
                                                                  // The raw binary data of each entry is decoded as
                                                                  // ASCII text so it can be written as an XML element.
                                                                  xmlWriter.WriteElementString("Data", System.Text.Encoding.ASCII.GetString(evle.Data).ToStringInvariantCulture());
                                                                  xmlWriter.WriteEndElement();
                                                              }

                                                              xmlWriter.WriteEndElement();
                                                              xmlWriter.WriteEndDocument();
                                                              xmlWriter.Flush();
                                                              // The writer is flushed and the stream rewound so
                                                              // that the zip entry reads the XML from its first
                                                              // byte rather than from the end.
                                                              memoryStream.Position = 0;

                                                              zip.AddEntry("EventLog_Application_Errors.xml", memoryStream);

                                                              if (!cancellationTokenSource.IsCancellationRequested)
                                                              {
                                                                  // DotNetZip reads stream-based entries when Save
                                                                  // runs, so saving has to happen here, while the
                                                                  // memory stream and writers are still open.
                                                                  zip.Save(fullPathName);
                                                              }
                                                          }
                                                      }
                                                  }
                                              }
                                          }
                                          catch (Exception ex)
                                          {
                                              Logger.Error("An unexpected error occured while saving the error report.", ex);
                                              // This runs on the worker thread, so the message box
                                              // is marshalled to the UI thread; the exception is
                                              // logged first.
                                              DispatcherHelper.CheckBeginInvokeOnUI(() => MessageBox.Show("The error report could not be saved: " + ex.Message, "Error Report Failed", MessageBoxButton.OK));
                                          }
                                          finally
                                          {
                                              // Runs on success, failure and cancellation,
                                              // completing the in-progress dialog with Ok on the
                                              // UI thread whenever a dialog is currently shown.
                                              DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                                                                        {
                                                                                            if (this.DialogVM != null)
                                                                                            {
                                                                                                inProgressDialogVM.ExecuteDialogResultVMCommand.Execute(new DialogResultVM(DialogResult.Ok));
                                                                                            }
                                                                                        });
                                          }
                                      });

            // The progress dialog is shown through the dispatcher so the call works even when
            // SaveErrorReport is not on the UI thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                                      {
                                                          this.ShowDialogVM(inProgressDialogVM);
                                                      });
        }

        private void ShowRegistrationClosedBetaDialogVM()
        {
            var registrationClosedBetaDialogVM = new RegistrationClosedBetaDialogVM(licenseManager, this.ShowSampleDataCommand as DelegateCommand<string>, new List<Action<DialogResult, DialogVM>> { this.HandleRegistrationClosedBetaDialogVMComplete });
            Logger.Info("Showing the RegistrationClosedBetaDialogVM...");
            ShowDialogVM(registrationClosedBetaDialogVM);
        }

        private void HandleRegistrationClosedBetaDialogVMComplete(DialogResult dialogResult, DialogVM dialogVM)
        {
            if (dialogResult == DialogResult.Abort)
            {
                Logger.Info("User clicked 'Exit' on the Registration Closed-Beta dialog, so quitting now.");
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Auto-import needs an activated license whose status is not NotGenuine; InternetError
        /// passes. The file goes through the main ImportVM's staging manager, so it follows the
        /// same path as a manual import.
        /// </summary>
        private void AutoImportFile(string autoImportFullPathName)
        {
            if (licenseManager.IsActivated && licenseManager.GenuineStatus() != GenuineResult.NotGenuine)
            {
                if (!string.IsNullOrWhiteSpace(autoImportFullPathName))
                {
                    Logger.Info("Auto-Importing waveforms from the file: " + autoImportFullPathName);
                    // SubSections holds exactly one ImportVM, so First always finds it.
                    ImportVM importVM = this.SubSections.First(ss => ss is ImportVM) as ImportVM;
                    importVM.StagingManagerVM.OpenWaveformsFromFiles(new List<string> { autoImportFullPathName });
                }
            }
            else
            {
                Logger.Warn("Auto-Import did not execute, because the license is not activated or not genuine");
            }
        }

        /// <summary>
        /// Every waveform collection is handed the full set of imported waveforms, and growth is
        /// measured per collection. The sequence is enumerated once for the log count and once per
        /// collection.
        /// </summary>
        private void InsertWaveformsIntoCollections(IEnumerable<ImportedWaveform> importedWaveforms)
        {
            Logger.Info("Inserting " + importedWaveforms.Count() + " waveforms to their respective collections");

            var waveformCollectionVMsThatShouldNavigateToNewItems = new List<WaveformCollectionVM>();
            var waveformCollections = this.SubSections.Where(ss => ss is WaveformCollectionVM).ToList();
            foreach (WaveformCollectionVM wcvm in waveformCollections)
            {
                // Counts the items two levels down: the sections under each sub-section of the
                // collection. For example, sets of 3 and 2 give 5; if AddWaveforms raises that to
                // 7, the difference is 2 and the collection becomes a navigation candidate.
                int countOld = wcvm.SubSections.Sum(ss => (ss as SectionHeaderVM).SubSections.Count());
                wcvm.AddWaveforms(importedWaveforms);
                int countNew = wcvm.SubSections.Sum(ss => (ss as SectionHeaderVM).SubSections.Count());
                int difference = countNew - countOld;
                if (difference > 0)
                {
                    waveformCollectionVMsThatShouldNavigateToNewItems.Add(wcvm);
                }
            }

            // automatically navigate to the new items added!
            if (waveformCollectionVMsThatShouldNavigateToNewItems.Any())
            {
                // Only the first collection that gained items is selected, following the order of
                // SubSections; it has already selected the set holding its new items.
                WaveformCollectionVM wcvmFirst = waveformCollectionVMsThatShouldNavigateToNewItems.First();
                this.SelectedSection = wcvmFirst;
            }
        }

        private void LicenseManager_LicenseUpdated(object sender, EventArgs e)
        {
            // These properties are computed from the license manager, so their bindings must be
            // told explicitly that the values may have changed.
            RaisePropertyChanged("LicenseIsPremiumTier");
            RaisePropertyChanged("LicenseType");

            // Filename voltage parsing on import follows the tier: it is switched on for premium
            // and off for every other license type.
            this.Settings.Import.AutoParseFilenameVoltages = this.LicenseIsPremiumTier;
        }
    }

    /// <summary>
    /// Base for every node in the section tree. Parent is null only at a root. Category is never
    /// null, because a null category is stored as an empty string.
    /// </summary>
    public abstract class SectionBaseVM : BindableBase
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public SectionBaseVM(SectionHeaderVM parent, string category)
        {
            this.Parent = parent;
            if (category == null)
            {
                category = string.Empty;
            }

            this.Category = category;
        }

        public abstract Uri Icon { get; }

        public abstract string Title { get; }

        public abstract string ToolTip { get; }

        /// <summary>
        /// Derived classes report whether they group child sections; SectionHeaderVM is the parent
        /// type used throughout this tree.
        /// </summary>
        public abstract bool IsSectionHeader { get; }

        /// <summary>
        /// Null by default, meaning no Material Design pack icon; derived sections override it to
        /// supply one.
        /// </summary>
        public virtual PackIconKind? PackIcon => null;

        public string Category { get; private set; }
        
        protected SectionHeaderVM Parent { get; private set; }

        /// <summary>
        /// Materializes the parent's sub-sections and returns this node's position, or -1 if it is
        /// absent. A non-null Parent is needed.
        /// </summary>
        public int IndexInParentSubSections() => this.Parent.SubSections.ToList().IndexOf(this);

        /// <summary>
        /// Dialogs climb the tree one parent at a time until a node overrides this method, as
        /// MainVM does. A node without a parent logs a warning, and the dialog is not shown.
        /// </summary>
        protected virtual void ShowDialogVM(DialogVM dialogVM)
        {
            if (this.Parent != null)
            {
                this.Parent.ShowDialogVM(dialogVM);
            }
            else
            {
                Logger.Warn("Could not show the dialog because the Parent VM is null");
            }
        }
    }
}
