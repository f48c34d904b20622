/*
 * Specialises the CDM waveform collection for small-target devices. The constructor seeds the base
 * with a new imported waveform collection tagged CDM and small target. The class reports that
 * device type and a small-target icon, and produces a small-target overview as its page.
 */
using GARDENOR.WaveAppraise.Calculation;
using GARDENOR.WaveAppraise.Model;
using GARDENOR.WaveAppraise.Settings;
using System;

namespace GARDENOR.WaveAppraise.ViewModel
{
    public class CDMSmallTargetWaveformCollectionVM : CDMWaveformCollectionVM
    {
        private const DUTType DUTTypeStore = DUTType.SmallTarget;
        public CDMSmallTargetWaveformCollectionVM(CDMJS002Standard cdmStandardSettings, CDMDisplay cdmDisplaySettings, SectionHeaderVM parent, string category) 
            : base(new ImportedWaveformCollection(WaveformType.CDM, DUTType.SmallTarget), cdmStandardSettings, cdmDisplaySettings, parent, category) { }

        public override DUTType DUTType => DUTType.SmallTarget;

        public override Uri Icon => new Uri("../Styling/Resources/CDMSmall.png", UriKind.Relative);

        /// <summary>
        /// Each call creates a fresh small-target overview that holds this collection as its parent
        /// section.
        /// </summary>
        protected override WaveformOverviewVM GenerateWaveformOverviewVM()
        {
            return new CDMSmallTargetWaveformOverviewVM(this);
        }
    }
}
