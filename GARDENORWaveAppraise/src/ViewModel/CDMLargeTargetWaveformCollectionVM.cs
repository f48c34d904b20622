/*
 * Specialises the CDM waveform collection for large-target devices. The constructor seeds the base
 * with a new imported waveform collection tagged CDM and large target. The class reports that
 * device type and its own icon, and builds a large-target overview as its page.
 */
using GARDENOR.WaveAppraise.Calculation;
using GARDENOR.WaveAppraise.Model;
using GARDENOR.WaveAppraise.Settings;
using System;

namespace GARDENOR.WaveAppraise.ViewModel
{
    public class CDMLargeTargetWaveformCollectionVM : CDMWaveformCollectionVM
    {
        private const DUTType DUTTypeStore = DUTType.LargeTarget;
        public CDMLargeTargetWaveformCollectionVM(CDMJS002Standard cdmStandardSettings, CDMDisplay cdmDisplaySettings, SectionHeaderVM parent, string category) : base(new ImportedWaveformCollection(WaveformType.CDM, DUTType.LargeTarget), cdmStandardSettings, cdmDisplaySettings, parent, category) { }

        public override DUTType DUTType => DUTType.LargeTarget;

        public override Uri Icon => new Uri("../Styling/Resources/CDMLarge.png", UriKind.Relative);

        /// <summary>
        /// Each call builds a new overview view model and passes this collection in as its parent
        /// section.
        /// </summary>
        protected override WaveformOverviewVM GenerateWaveformOverviewVM()
        {
            return new CDMLargeTargetWaveformOverviewVM(this);
        }
    }
}
