/*
 * Presents the waveforms of one voltage as a section header whose subsections are one page per
 * individual waveform. SyncAndSortWaveformPageVMs rebuilds those pages from the imported set after
 * it changes, reusing pages that already exist. The close command removes a waveform from the set,
 * resyncs the pages and tells the parent collection. UpdateStandardsOutcomes sets the set's own
 * outcome from its combined waveform's pipeline output cache.
 */
using GARDENOR.Framework;
using GARDENOR.WaveAppraise.Calculation;
using GARDENOR.WaveAppraise.Model;
using log4net;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// The waveforms of one voltage: selected itself it shows their combined waveform, its pages
    /// show each pulse.
    /// </summary>
    public class WaveformSetVM : SectionHeaderVM
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly RangeObservableCollection<WaveformPageVM> waveformPageVMs = new RangeObservableCollection<WaveformPageVM>();
        private bool? isPassing;
        private DelegateCommand<WaveformPageVM> changePropertiesOfWaveformPageCommand;
        private DelegateCommand<WaveformPageVM> closeWaveformPageCommand;

        public WaveformSetVM(ImportedWaveformSet importedWaveformSet, WaveformCollectionVM parent) : base(parent, string.Empty)
        {
            ImportedWaveformSet = importedWaveformSet;
        }

        public ImportedWaveformSet ImportedWaveformSet { get; private set; }

        public double Voltage => ImportedWaveformSet.Voltage;

        public WaveformType WaveformType => ImportedWaveformSet.WaveformType;

        public DUTType DUTType => ImportedWaveformSet.DUTType;

        /// <summary>
        /// The outcome of the combined waveform; null until it has been calculated.
        /// </summary>
        public bool? IsPassing
        {
            get { return isPassing; }
            private set { SetProperty(ref isPassing, value); }
        }

        public override IEnumerable<SectionBaseVM> SubSections => waveformPageVMs;

        public override Uri Icon => null;

        /// <summary>
        /// For example, 500 gives "+500 V", while -500 gives "-500 V" and 0 gives "0 V", as only
        /// positive voltages get a plus.
        /// </summary>
        public override string Title => (Voltage > 0 ? "+" : string.Empty) + Voltage + " V";

        public override string ToolTip => "Select to see the combined waveform of " + ImportedWaveformSet.IndividualWaveforms.Count() + " pulses";

        /// <summary>
        /// Created on first access and reused afterwards; it expects Parent to be a
        /// WaveformCollectionVM and hands the chosen page to its properties dialog.
        /// </summary>
        public ICommand ChangePropertiesOfWaveformPageCommand => changePropertiesOfWaveformPageCommand ?? (changePropertiesOfWaveformPageCommand = new DelegateCommand<WaveformPageVM>((waveformPageVM) => { (Parent as WaveformCollectionVM).ShowChangePropertiesDialogVM(waveformPageVM); }));

        public ICommand CloseWaveformPageCommand
        {
            get
            {
                return closeWaveformPageCommand ?? (closeWaveformPageCommand = new DelegateCommand<WaveformPageVM>((waveformPageVM) =>
                {
                    // The waveform leaves the model first so that the resync below drops its page,
                    // and only then is the parent told that pages were removed.
                    Logger.Info("Closing the waveform " + waveformPageVM.ImportedWaveform.FullPathName);
                    ImportedWaveformSet.RemoveWaveform(waveformPageVM.ImportedWaveform);
                    SyncAndSortWaveformPageVMs();
                    (Parent as WaveformCollectionVM).HandleWaveformPagesWereRemoved(this);
                }));
            }
        }

        /// <summary>
        /// Keeps one page per individual waveform of the set, ordered by pulse number. Returns true
        /// when pages were added.
        /// </summary>
        public bool SyncAndSortWaveformPageVMs()
        {
            bool pagesWereAdded = false;
            // Built fresh from the set's waveforms, so pages whose waveform has left the set are
            // not carried over.
            var orderedWaveformPageVMs = new List<WaveformPageVM>();
            foreach (var iw in ImportedWaveformSet.IndividualWaveforms)
            {
                // An existing page is found by reference to its waveform and reused, so its
                // calculated outcome is kept.
                var waveformPageVM = waveformPageVMs.FirstOrDefault(wpvm => wpvm.ImportedWaveform == iw);
                if (waveformPageVM == null)
                {
                    waveformPageVM = new WaveformPageVM(iw, this);
                    // Only new pages count; a sync that merely drops pages returns false.
                    pagesWereAdded = true;
                }

                orderedWaveformPageVMs.Add(waveformPageVM);
            }

            waveformPageVMs.SuppressNotification = true;
            waveformPageVMs.Clear();
            // Pages are ordered by pulse number, not by the set's enumeration order.
            waveformPageVMs.AddRange(orderedWaveformPageVMs.OrderBy(wpvm => wpvm.ImportedWaveform.PulseNumber));
            waveformPageVMs.SuppressNotification = false;

            return pagesWereAdded;
        }

        public void UpdateStandardsOutcomes(WaveAppraiseCalculationManager waveAppraiseCalculationManager)
        {
            // The set's outcome comes from the combined waveform alone, taking the first item of
            // the manager's tuple.
            IsPassing = waveAppraiseCalculationManager.IsPassing(ImportedWaveformSet.CombinedWaveform.PipelineOutputCache).Item1;
        }

        /// <summary>
        /// No page is selected by default, so the set shows its combined waveform.
        /// </summary>
        protected override SectionBaseVM GetDefaultSelectedSection() => null;
    }
}
