/*
 * Header section that mirrors an ImportedWaveformCollection as a list of WaveformSetVM children
 * sorted by voltage; each set holds WaveformPageVM pages, and a WaveformOverviewVM sits beside
 * them. A subclass supplies the DUT type, the waveform type and the calculation manager that does
 * the processing. Reprocessing replaces that manager and clears each page's cached output.
 * SyncAndSortWaveformSetVMs then rebuilds the child list, refills the manager's cache, refreshes
 * outcomes and pass/fail counts, and picks a selection. Selecting a section shows it on the
 * manager; clicking a result in the calculation view goes the other way and selects a set or page
 * by event number. The close commands and the properties dialog change the collection and re-sync.
 */
using GARDENOR.Framework;
using GARDENOR.Framework.Calculation;
using GARDENOR.Framework.Converters;
using GARDENOR.Framework.Extensions;
using GARDENOR.WaveAppraise.Calculation;
using GARDENOR.WaveAppraise.Model;
using GARDENOR.WaveAppraise.Settings;
using MaterialDesignThemes.Wpf;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace GARDENOR.WaveAppraise.ViewModel
{
    public abstract class WaveformCollectionVM : SectionHeaderVM
    {
        public WaveformCollectionVM(ImportedWaveformCollection importedWaveformCollection, Settings.Standard standardSettings, Settings.Display displaySettings, SectionHeaderVM parent, string category) : base(parent, category)
        {
            // The settings and the collection are stored before ReprocessImportedWaveforms runs,
            // because that call reads ImportedWaveformCollection and calls the subclass's factory
            // methods.
            StandardSettings = standardSettings;
            DisplaySettings = displaySettings;
            ImportedWaveformCollection = importedWaveformCollection;
            ReprocessImportedWaveforms();
        }

        public abstract DUTType DUTType { get; }
        /// <summary>
        /// Reads the current manager, which is replaced on each reprocess;
        /// ReprocessImportedWaveforms raises a change for this property for that reason.
        /// </summary>
        public CalculationManagerViewModel CalculationManagerVM { get { return waveAppraiseCalculationManager.CalculationManagerViewModel; } }
        public ImportedWaveformCollection ImportedWaveformCollection { get; private set; }
        public override Uri Icon { get { return null; } }
        public override string Title { get { return DUTType.GetDescription(); } }
        /// <summary>
        /// Joins the waveform type, the DUT type's description and the word Waveforms, separated by
        /// spaces.
        /// </summary>
        public string PageTitle { get { return WaveformType + " " + DUTType.GetDescription() + " Waveforms"; } }

        /// <summary>
        /// Counts only sets whose IsPassing is true. Sets with a null IsPassing count in neither
        /// total, so passed plus failed can be less than the number of sets.
        /// </summary>
        public int WaveformSetPassedCount
        {
            get { return waveformSetPassedCount; }
            private set { this.SetProperty(ref waveformSetPassedCount, value); }
        }

        public int WaveformSetFailedCount
        {
            get { return waveformSetFailedCount; }
            private set { this.SetProperty(ref waveformSetFailedCount, value); }
        }

        public override string ToolTip { get { return "Select to see all the opened Waveforms"; } }
        public WaveformOverviewVM WaveformOverviewVM { get; private set; }
        /// <summary>
        /// Returns the live sorted collection; a set's position in it is the event number its
        /// combined waveform is cached under.
        /// </summary>
        public override IEnumerable<SectionBaseVM> SubSections { get { return waveformSetVMs; } }
        public ICommand ChangePropertiesOfImportedWaveformSetCommand { get { return changePropertiesOfImportedWaveformSetCommand ?? (changePropertiesOfImportedWaveformSetCommand = new DelegateCommand<WaveformSetVM>((waveformSetVM) => { ShowChangePropertiesDialogVM(waveformSetVM); })); } }
        /// <summary>
        /// The single set is wrapped in a list so it goes through the same removal and reselection
        /// path as bulk closes.
        /// </summary>
        public ICommand CloseImportedWaveformSetCommand { get { return closeImportedWaveformSetCommand ?? (closeImportedWaveformSetCommand = new DelegateCommand<WaveformSetVM>((waveformSetVM) => { RemoveWaveformSets(new List<WaveformSetVM>() { waveformSetVM }); })); } }
        /// <summary>
        /// ToList takes a snapshot, so removing sets does not change the sequence being enumerated.
        /// </summary>
        public ICommand CloseAllImportedWaveformSetsButThisCommand { get { return closeAllImportedWaveformSetsButThisCommand ?? (closeAllImportedWaveformSetsButThisCommand = new DelegateCommand<WaveformSetVM>((waveformSetVM) => { var wvms = waveformSetVMs.Where(w => w != waveformSetVM).ToList(); RemoveWaveformSets(wvms); })); } }
        public ICommand CloseAllImportedWaveformSetsCommand { get { return closeAllImportedWaveformSetsCommand ?? (closeAllImportedWaveformSetsCommand = new DelegateCommand(() => { RemoveWaveformSets(waveformSetVMs.ToList()); })); } }

        protected Settings.Standard StandardSettings { get; private set; }
        protected Settings.Display DisplaySettings { get; private set; }

        public abstract WaveformType WaveformType { get; }
        protected abstract WaveAppraiseCalculationManager GenerateCalculationManager();
        protected abstract WaveformOverviewVM GenerateWaveformOverviewVM();

        /// <summary>
        /// For a set, the dialog edits the set's combined waveform and is told it is a set; for a
        /// page, it edits that page's own waveform.
        /// </summary>
        public void ShowChangePropertiesDialogVM(WaveformSetVM waveformSetVM)
        {
            ShowChangePropertiesDialogVM(waveformSetVM.ImportedWaveformSet.CombinedWaveform, true);
        }

        public void ShowChangePropertiesDialogVM(WaveformPageVM waveformPageVM)
        {
            ShowChangePropertiesDialogVM(waveformPageVM.ImportedWaveform, false);
        }

        public void ReprocessImportedWaveforms()
        {
            Logger.Info("Reprocessing all waveforms...");
            // A fresh manager discards every earlier cached result, so result clicks are
            // listened to on the new manager's view model. The overview is generated once and kept,
            // so a selected overview stays selected.
            if (waveAppraiseCalculationManager != null)
                CalculationManagerVM.UserSelectedAResult -= CalculationManagerViewModel_UserSelectedAResult;
            waveAppraiseCalculationManager = GenerateCalculationManager();
            CalculationManagerVM.UserSelectedAResult += CalculationManagerViewModel_UserSelectedAResult;
            // Every page is recalculated with the new manager's settings, not only the new ones.
            foreach (var waveform in ImportedWaveformCollection.WaveformSets.SelectMany(s => s.IndividualWaveforms))
                waveform.PipelineOutputCache = null;
            // Bindings must re-read CalculationManagerVM because it now returns the new manager's
            // view model.
            this.RaisePropertyChanged(nameof(CalculationManagerVM));
            // Runs before the overview is generated, so on the first call from the constructor
            // WaveformOverviewVM is still null during the sync.
            SyncAndSortWaveformSetVMs();
            WaveformOverviewVM = WaveformOverviewVM ?? GenerateWaveformOverviewVM();
            Logger.Debug("Reprocessing all waveforms complete.");
        }

        /// <summary>
        /// The collection itself absorbs the new waveforms; the sync then creates view models for
        /// new sets and pages, and only those new pages are calculated.
        /// </summary>
        public void AddWaveforms(IEnumerable<ImportedWaveform> waveforms)
        {
            ImportedWaveformCollection.AddWaveforms(waveforms);
            SyncAndSortWaveformSetVMs();
        }

        /// <summary>
        /// Both export methods render whatever the manager currently has displayed, so the result
        /// depends on the current selection.
        /// </summary>
        public void SaveProcessedWaveformAsPNGToStream(double width, double height, Stream stream)
        {
            waveAppraiseCalculationManager.SaveProcessedWaveformAsPNGToStream(width, height, stream);
        }

        public BitmapSource SaveProcessedWaveformAsBitmapSource(double width, double height)
        {
            return waveAppraiseCalculationManager.SaveProcessedWaveformAsBitmapSource(width, height);
        }

        internal void HandleWaveformPagesWereRemoved(WaveformSetVM waveformSetVM)
        {
            // If any set became empty and was removed, RemoveWaveformSets has already re-synced,
            // reselected and recounted, so the selection, the set's outcome and the pass/fail
            // counts only need a refresh when nothing was removed.
            if (RemoveEmptyWaveformSets() == 0)
            {
                ShowSectionOnCalculationManager(SelectedSection);
                waveformSetVM.UpdateStandardsOutcomes(waveAppraiseCalculationManager);
                WaveformSetPassedCount = waveformSetVMs.Count(wsvm => wsvm.IsPassing.HasValue && wsvm.IsPassing.Value);
                WaveformSetFailedCount = waveformSetVMs.Count(wsvm => wsvm.IsPassing.HasValue && !wsvm.IsPassing.Value);
            }
        }

        /// <summary>
        /// Shows the last entry of descendants: its selected section when it has one, otherwise the
        /// entry itself. Last throws if the list is empty.
        /// </summary>
        protected override void HandleDescendentWasSelected(List<SectionHeaderVM> descendants)
        {
            base.HandleDescendentWasSelected(descendants);
            SectionBaseVM section = descendants.Last().SelectedSection == null ? descendants.Last() : descendants.Last().SelectedSection;
            ShowSectionOnCalculationManager(section);
        }

        protected override SectionBaseVM GetDefaultSelectedSection()
        {
            return WaveformOverviewVM;
        }

        /// <summary>
        /// Voltage stays 0 unless a page is shown. Combined waveforms and the overview therefore
        /// tick at 0, the same voltage combined waveforms are cached under.
        /// </summary>
        private void ShowSectionOnCalculationManager(SectionBaseVM section)
        {
            double voltage = 0;
            if (section != null && section is WaveformSetVM)
            {
                var wsvm = section as WaveformSetVM;
                // The set's combined waveform is shown, so no pulse of it stays selected.
                wsvm.SelectedSection = null;
                Logger.Info("Displaying the WaveformSetVM " + wsvm.WaveformType + " " + wsvm.DUTType + " " + wsvm.Voltage + "V Combined Waveform");
                waveAppraiseCalculationManager.ShowSelectedWaveformBuckets();
                // The set's index in the sorted list is its event number. For example, the third
                // set is appended as event 2 at voltage 0, matching
                // ReloadImportedWaveformsPipelineCache.
                AppendCombinedWaveformToCache(wsvm.ImportedWaveformSet.CombinedWaveform, waveformSetVMs.IndexOf(wsvm));
            }
            else if (section != null && section is WaveformPageVM)
            {
                var wpvm = section as WaveformPageVM;
                voltage = wpvm.Voltage;
                Logger.Info("Displaying the WaveformPageVM " + wpvm.WaveformType + " " + wpvm.DUTType + " " + wpvm.Voltage + "V #" + wpvm.IndexInParentSubSections() + " Waveform");
                waveAppraiseCalculationManager.ShowSelectedWaveformBuckets();
                // The page is cached under its index within its set and its own voltage. For
                // example, the second page of a 500 V set uses event 1 at voltage 500.
                AppendIndividualWaveformToCache(wpvm.ImportedWaveform, wpvm.IndexInParentSubSections());
                wpvm.UpdateStandardsOutcomes(waveAppraiseCalculationManager);
            }
            else if (section != null && section is WaveformOverviewVM)
            {
                Logger.Info("Showing the Waveform Overview");
                waveAppraiseCalculationManager.ShowOverviewBuckets();
                CalculationManagerVM.ForceNextUpdateToRedrawOrder();
            }
            else
            {
                // Reached when nothing is selected, or when the selection is of another section
                // type.
                Logger.Info("The selectedChild was null, which means all might have been closed.  Refreshing CalculationManagerVM...");
                CalculationManagerVM.ForceNextUpdateToRedrawOrder();
            }
            waveAppraiseCalculationManager.UITick(voltage);
        }

        /// <summary>
        /// The event number indexes the children of the current selection. In a set it selects the
        /// page at that index; in the overview it selects the set at that index. For example,
        /// clicking event 1 in the overview selects the second set in sorted order. A selected page
        /// or a null selection ignores the click, and an out-of-range number only logs a warning.
        /// </summary>
        private void CalculationManagerViewModel_UserSelectedAResult(object sender, EventArgs e)
        {
            if (SelectedSection != null)
            {
                if (SelectedSection is WaveformSetVM)
                {
                    var wsvm = SelectedSection as WaveformSetVM;
                    var wpvm = wsvm.SubSections.ElementAtOrDefault((e as ResultSelectedEventArgs).EventNumber) as WaveformPageVM;
                    if (wpvm != null)
                        wsvm.SelectedSection = wpvm;
                    else
                        Logger.Warn("User selected a non-existent calculation event: " + (e as ResultSelectedEventArgs).EventNumber);
                }
                else if (SelectedSection is WaveformOverviewVM)
                {
                    var wsvm = this.SubSections.ElementAtOrDefault((e as ResultSelectedEventArgs).EventNumber) as WaveformSetVM;
                    if (wsvm != null)
                        SelectedSection = wsvm;
                    else
                        Logger.Warn("User selected a non-existent calculation event: " + (e as ResultSelectedEventArgs).EventNumber);
                }
            }
        }

        /// <summary>
        /// Removes the sets left with no pages and returns how many were removed; it returns 0 when
        /// none are empty.
        /// </summary>
        private int RemoveEmptyWaveformSets()
        {
            return RemoveWaveformSets(waveformSetVMs.Where(wsvm => wsvm.SubSections.Count() == 0).ToList());
        }

        /// <summary>
        /// The parameter shadows the field, so this.waveformSetVMs is the live list. Null or empty
        /// input returns 0 without a re-sync. Null entries are logged and not counted.
        /// </summary>
        private int RemoveWaveformSets(IEnumerable<WaveformSetVM> waveformSetVMs)
        {
            int waveformSetsClosed = 0;

            if (waveformSetVMs != null && waveformSetVMs.Any())
            {
                // The selection and its index are captured before removal. IndexOf gives -1 when
                // the selection is not a set.
                var selectedSectionCache = SelectedSection;
                var selectedWaveformSetVMIndex = this.waveformSetVMs.IndexOf(selectedSectionCache as WaveformSetVM);

                // SyncAndSortWaveformSetVMs, called below, turns notifications back on.
                this.waveformSetVMs.SuppressNotification = true;
                foreach (var waveformSetVM in waveformSetVMs)
                {
                    if (waveformSetVM != null)
                    {
                        ImportedWaveformCollection.RemoveWaveformSet(waveformSetVM.ImportedWaveformSet);
                        this.waveformSetVMs.Remove(waveformSetVM);
                        waveformSetsClosed++;
                    }
                    else
                    {
                        Logger.Warn("Cannot close an imported waveform set that is null.");
                    }
                }
                SyncAndSortWaveformSetVMs();

                // This runs after the sync's own reselection and decides the final choice. For
                // example, with sets A, B, C and B selected (index 1), closing B leaves A, C and
                // selects C; with C selected (index 2), closing C selects B.
                if (selectedSectionCache != null && selectedSectionCache != this.WaveformOverviewVM && !this.waveformSetVMs.Contains(selectedSectionCache))
                {
                    // If the removed selection was the last one, the new last set is selected; if
                    // no sets remain, the overview is selected.
                    if (this.waveformSetVMs.Count <= selectedWaveformSetVMIndex)
                        this.SelectedSection = this.waveformSetVMs.LastOrDefault() ?? (SectionBaseVM)this.WaveformOverviewVM;
                    else
                        this.SelectedSection = this.waveformSetVMs.ElementAtOrDefault(selectedWaveformSetVMIndex);
                }
            }

            return waveformSetsClosed;
        }

        private void ShowChangePropertiesDialogVM(ImportedWaveform importedWaveform, bool isWaveformSet)
        {
            // The completion handler is passed in the callback list and runs when the dialog
            // closes.
            var changeProperitesDialogVM = new ChangePropertiesDialogVM(importedWaveform, isWaveformSet, new List<Action<DialogResult, DialogVM>>() { HandleChangePropertiesDialogVMComplete });
            Logger.Info("Showing the ChangePropertiesDialogVM...");
            ShowDialogVM(changeProperitesDialogVM);
        }

        private void HandleChangePropertiesDialogVMComplete(DialogResult dialogResult, DialogVM dialogVM)
        {
            // Only Ok applies changes. Cancel or any other result leaves every waveform untouched.
            if (dialogResult == DialogResult.Ok)
            {
                var changePropertiesDialogVM = dialogVM as ChangePropertiesDialogVM;
                var changedWaveforms = new List<ImportedWaveform>();
                var changedSets = new List<ImportedWaveformSet>();
                // Scopes are checked in this order: just this waveform, every waveform in the set
                // with the same voltage, or every set. The set is found by matching the dialog
                // waveform's voltage, and First throws if no set has that voltage. If no scope
                // flag is set, nothing is changed but the waveforms are still reprocessed.
                if (changePropertiesDialogVM.ApplyChangesToJustThisWaveform)
                {
                    var wsvm = waveformSetVMs.First(wsvm_ => wsvm_.Voltage == changePropertiesDialogVM.Waveform.Voltage);
                    var set = wsvm.ImportedWaveformSet;
                    changedWaveforms.Add(changePropertiesDialogVM.Waveform);
                    changedSets.Add(set);
                }
                else if (changePropertiesDialogVM.ApplyChangesToSameVoltageWaveforms)
                {
                    var wsvm = waveformSetVMs.First(wsvm_ => wsvm_.Voltage == changePropertiesDialogVM.Waveform.Voltage);
                    var set = wsvm.ImportedWaveformSet;
                    changedWaveforms.AddRange(set.IndividualWaveforms);
                    changedSets.Add(set);
                }
                else if (changePropertiesDialogVM.ApplyChangesToAllWaveforms)
                {
                    foreach (var wsvm in waveformSetVMs)
                    {
                        var set = wsvm.ImportedWaveformSet;
                        changedWaveforms.AddRange(set.IndividualWaveforms);
                        changedSets.Add(set);
                    }
                }

                Logger.Info("Changing properties of " + changedWaveforms.Count + " Waveforms...");
                foreach (var waveform in changedWaveforms)
                {
                    waveform.Attenuation = changePropertiesDialogVM.Attenuation;
                    waveform.CDMHead = changePropertiesDialogVM.CDMHead;
                    waveform.OscilloscopeBandwidthMegahertz = changePropertiesDialogVM.OscilloscopeBandwidthMegahertz;
                    waveform.CurrentProbe = changePropertiesDialogVM.CurrentProbe;
                    waveform.Date = changePropertiesDialogVM.Date;
                    waveform.TesterModel = changePropertiesDialogVM.TesterModel;
                    waveform.TesterSerialNumber = changePropertiesDialogVM.TesterSerialNumber;
                    waveform.OscilloscopeCalibrationDueDate = changePropertiesDialogVM.OscilloscopeCalibrationDueDate;
                    waveform.OscilloscopeChannel = changePropertiesDialogVM.OscilloscopeChannel;
                    waveform.OscilloscopeModel = changePropertiesDialogVM.OscilloscopeModel;
                    waveform.OscilloscopeSerialNumber = changePropertiesDialogVM.OscilloscopeSerialNumber;
                    waveform.Operator = changePropertiesDialogVM.Operator;
                    waveform.PipelineOutputCache = null;
                }

                // Each changed set's combined waveform is regenerated after the properties are
                // copied.
                foreach (var set in changedSets)
                {
                    set.RegenerateCombinedWaveform();
                }

                // Replaces the manager and recalculates every page with the new properties.
                ReprocessImportedWaveforms();
            }
        }

        /// <summary>
        /// Clears the manager's whole cache, then appends each combined waveform with its current
        /// list index as the event number and voltage 0. Individual pages are added back by the
        /// sync afterwards.
        /// </summary>
        private void ReloadImportedWaveformsPipelineCache()
        {
            waveAppraiseCalculationManager.ClearCache();
            for (int i = 0; i < waveformSetVMs.Count; i++)
            {
                AppendCombinedWaveformToCache(waveformSetVMs[i].ImportedWaveformSet.CombinedWaveform, i);
            }
        }

        /// <summary>
        /// The initial inputs are copied into an ExpandoObject, appended to the cache, and the
        /// cache items for that event are stored on the waveform. Any exception is logged and
        /// swallowed, leaving the waveform's PipelineOutputCache as it was.
        /// </summary>
        private void AppendCombinedWaveformToCache(ImportedWaveform combined, int eventNumber)
        {
            try
            {
                System.Dynamic.ExpandoObject initialInputs = new System.Dynamic.ExpandoObject();
                foreach (var kvp in waveAppraiseCalculationManager.GenerateImportedWaveformInitialInputs(combined))
                {
                    initialInputs.SetExpandoObjectValue(kvp.Key, kvp.Value);
                }
                waveAppraiseCalculationManager.AppendRawResultToCache(initialInputs, eventNumber, 0);
                combined.PipelineOutputCache = waveAppraiseCalculationManager.RetrieveCacheItemsForEvent(eventNumber, 0);
            }
            catch (Exception e)
            {
                Logger.Error("An unexpected exception occurred while appending raw results to the cache", e);
            }
        }

        /// <summary>
        /// Same as the combined case, but the waveform's own voltage is used as the voltage. On
        /// failure a null PipelineOutputCache stays null, so the next sync tries again.
        /// </summary>
        private void AppendIndividualWaveformToCache(ImportedWaveform individual, int eventNumber)
        {
            try
            {
                System.Dynamic.ExpandoObject initialInputs = new System.Dynamic.ExpandoObject();
                foreach (var kvp in waveAppraiseCalculationManager.GenerateImportedWaveformInitialInputs(individual))
                {
                    initialInputs.SetExpandoObjectValue(kvp.Key, kvp.Value);
                }
                waveAppraiseCalculationManager.AppendRawResultToCache(initialInputs, eventNumber, individual.Voltage);
                individual.PipelineOutputCache = waveAppraiseCalculationManager.RetrieveCacheItemsForEvent(eventNumber, individual.Voltage);
            }
            catch (Exception e)
            {
                Logger.Error("An unexpected exception occurred while appending raw results to the cache", e);
            }
        }

        /// <summary>
        /// The list is rebuilt from the collection's sets. Existing view models are reused when
        /// they hold the same ImportedWaveformSet reference, and new ones are created otherwise;
        /// sets no longer in the collection drop out. A set counts as having new pages when
        /// SyncAndSortWaveformPageVMs returns true.
        /// </summary>
        private void SyncAndSortWaveformSetVMs()
        {
            var orderedWaveformSetVMs = new List<WaveformSetVM>();
            var waveformSetVMsWithNewWaveformPageVMs = new List<WaveformSetVM>();

            foreach (var iws in ImportedWaveformCollection.WaveformSets)
            {
                var waveformSetVM = waveformSetVMs.FirstOrDefault(wsvm => wsvm.ImportedWaveformSet == iws);
                if (waveformSetVM == null)
                    waveformSetVM = new WaveformSetVM(iws, this);

                if (waveformSetVM.SyncAndSortWaveformPageVMs())
                    waveformSetVMsWithNewWaveformPageVMs.Add(waveformSetVM);

                orderedWaveformSetVMs.Add(waveformSetVM);
            }

            // Sorts by absolute voltage, then positive before negative, because false orders
            // before true. For example, -250, 125 and 250 become 125, 250, -250.
            var orderedEnumerable = orderedWaveformSetVMs.OrderBy(w => System.Math.Abs(w.Voltage)).ThenBy(w => w.Voltage < 0);
            // Notifications stay off until the caches and outcomes below are refreshed.
            waveformSetVMs.SuppressNotification = true;
            waveformSetVMs.Clear();
            waveformSetVMs.AddRange(orderedEnumerable);
            // The set caches are reloaded after sorting so their event numbers equal their new
            // indexes, and outcomes are updated only after the cache is filled.
            ReloadImportedWaveformsPipelineCache();
            foreach (var waveformSetVM in waveformSetVMs)
            {
                waveformSetVM.UpdateStandardsOutcomes(waveAppraiseCalculationManager);
            }
            foreach (var waveformSetVM in waveformSetVMs)
            {
                foreach (WaveformPageVM waveformPageVM in waveformSetVM.SubSections)
                {
                    // Only pages without cached output are calculated. After AddWaveforms,
                    // existing pages keep their results; after a reprocess, every page's cache was
                    // cleared, so every page is recalculated.
                    if (waveformPageVM.ImportedWaveform.PipelineOutputCache == null)
                    {
                        AppendIndividualWaveformToCache(waveformPageVM.ImportedWaveform, waveformPageVM.IndexInParentSubSections());
                        waveformPageVM.UpdateStandardsOutcomes(waveAppraiseCalculationManager);
                    }
                }
            }

            waveformSetVMs.SuppressNotification = false;

            // When sets gained pages, the one with the highest absolute voltage among them is
            // selected, with the negative one chosen on a tie. When the selected set is gone, the
            // last set is selected, or the overview when no sets remain. A selected overview is
            // redrawn directly.
            if (waveformSetVMsWithNewWaveformPageVMs.Any())
            {
                var orderedWaveFormSetVMsWithNewWaveformPageVMs = waveformSetVMsWithNewWaveformPageVMs.OrderBy(w => System.Math.Abs(w.Voltage)).ThenBy(w => w.Voltage < 0);
                SelectedSection = orderedWaveFormSetVMsWithNewWaveformPageVMs.LastOrDefault();
            }
            else if (SelectedSection != null && SelectedSection != this.WaveformOverviewVM && !orderedWaveformSetVMs.Contains(SelectedSection))
            {
                var set = waveformSetVMs.LastOrDefault();
                SelectedSection = set ?? (SectionBaseVM)this.WaveformOverviewVM;
            }
            else if (SelectedSection != null && SelectedSection == this.WaveformOverviewVM)
            {
                ShowSectionOnCalculationManager(SelectedSection);
            }
            else
            {
                SelectedSection = SelectedSection;
            }

            // The counts are recomputed from the outcomes refreshed above.
            WaveformSetPassedCount = waveformSetVMs.Count(wsvm => wsvm.IsPassing.HasValue && wsvm.IsPassing.Value);
            WaveformSetFailedCount = waveformSetVMs.Count(wsvm => wsvm.IsPassing.HasValue && !wsvm.IsPassing.Value);
        }

        /// <summary>
        /// Kept in sorted voltage order; SubSections exposes this list and the cache uses its
        /// indexes as event numbers.
        /// </summary>
        private readonly RangeObservableCollection<WaveformSetVM> waveformSetVMs = new RangeObservableCollection<WaveformSetVM>();

        /// <summary>
        /// Replaced on every reprocess, and its view model's result event is moved over to the new
        /// one.
        /// </summary>
        private WaveAppraiseCalculationManager waveAppraiseCalculationManager;

        private DelegateCommand<WaveformSetVM> changePropertiesOfImportedWaveformSetCommand;
        private DelegateCommand<WaveformSetVM> closeImportedWaveformSetCommand;
        private DelegateCommand<WaveformSetVM> closeAllImportedWaveformSetsButThisCommand;
        private DelegateCommand closeAllImportedWaveformSetsCommand;

        private int waveformSetPassedCount = 0;
        private int waveformSetFailedCount = 0;

        [SuppressMessage("Microsoft.Design", "CA1053: Static holder types should not have constructors.")]
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
