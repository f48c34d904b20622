/*
 * Wraps one imported waveform as a removable page of its set's section tree, passing through its
 * voltage, type and DUT and titling it by pulse number. Its pass/fail outcome is filled in by
 * UpdateStandardsOutcomes from the calculation manager's verdict on the waveform's pipeline output
 * cache.
 */
using GARDENOR.WaveAppraise.Calculation;
using GARDENOR.WaveAppraise.Model;
using log4net;
using System;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// One imported pulse of a waveform set. Its index in the set is its calculation cache event
    /// number.
    /// </summary>
    public class WaveformPageVM : SectionItemVM
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool? isPassing;

        public WaveformPageVM(ImportedWaveform importedWaveform, WaveformSetVM parent) : base(parent, string.Empty)
        {
            ImportedWaveform = importedWaveform;
        }

        public ImportedWaveform ImportedWaveform { get; private set; }

        public double Voltage => ImportedWaveform.Voltage;

        public WaveformType WaveformType => ImportedWaveform.Type;

        public DUTType DUTType => ImportedWaveform.DUT;

        /// <summary>
        /// Null until the page has been calculated.
        /// </summary>
        public bool? IsPassing
        {
            get { return isPassing; }
            private set { SetProperty(ref isPassing, value); }
        }

        public override bool IsRemovable => true;

        public override Uri Icon => null;

        /// <summary>
        /// For example, pulse number 3 gives the title "#3".
        /// </summary>
        public override string Title => "#" + ImportedWaveform.PulseNumber;

        public override string ToolTip => ImportedWaveform.FullPathName;

        public void UpdateStandardsOutcomes(WaveAppraiseCalculationManager waveAppraiseCalculationManager)
        {
            // Keeps only the first item of the manager's tuple; SetProperty raises PropertyChanged
            // only when the outcome differs, so recalculating to the same verdict notifies
            // nothing.
            IsPassing = waveAppraiseCalculationManager.IsPassing(ImportedWaveform.PipelineOutputCache).Item1;
        }
    }
}
