/*
 * Common base for the small- and large-target CDM waveform collections. It forwards the imported
 * collection and the CDM settings to the general waveform collection base and fixes the waveform
 * type to CDM. It then builds a JS-002 calculation manager from the stored settings, cast back to
 * their CDM types.
 */
using GARDENOR.WaveAppraise.Calculation;
using GARDENOR.WaveAppraise.Calculation.CDMJS002;
using GARDENOR.WaveAppraise.Model;
using GARDENOR.WaveAppraise.Settings;

namespace GARDENOR.WaveAppraise.ViewModel
{
    public abstract class CDMWaveformCollectionVM : WaveformCollectionVM
    {
        protected const WaveformType WaveformTypeStore = WaveformType.CDM;

        public CDMWaveformCollectionVM(ImportedWaveformCollection importedWaveformCollection, CDMJS002Standard cdmStandardSettings, CDMDisplay cdmDisplaySettings, SectionHeaderVM parent, string category) : base(importedWaveformCollection, cdmStandardSettings, cdmDisplaySettings, parent, category) { }

        public override WaveformType WaveformType => WaveformType.CDM;

        private CDMJS002Standard CDMStandardSettings
        {
            // The as cast gives null if the base holds a settings object of another type. That
            // null would then pass straight into the calculation manager.
            get { return StandardSettings as CDMJS002Standard; }
        }

        private CDMDisplay CDMDisplaySettings
        {
            get { return DisplaySettings as CDMDisplay; }
        }

        /// <summary>
        /// A new manager is built from the current settings objects on every call, so nothing is
        /// cached here.
        /// </summary>
        protected override WaveAppraiseCalculationManager GenerateCalculationManager()
        {
            return new CDMJS002CalculationManager(CDMStandardSettings, CDMDisplaySettings);
        }
    }
}
