using GARDENOR.WaveAppraise.Calculation;
using GARDENOR.WaveAppraise.Model;
using GARDENOR.WaveAppraise.Settings;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// Used to hold calculation, waveform, display and other related settings for HBM waveforms.
    /// This class adds functionality to WaveformCollectionVM that is specific to HBM waveforms.
    /// </summary>
    public abstract class HBMWaveformCollectionVM : WaveformCollectionVM
    {
        /// <summary>
        /// Both HBM subclasses share this waveform type; only their DUT type and calculation
        /// manager differ.
        /// </summary>
        protected const WaveformType WaveformTypeStore = WaveformType.HBM;

        /// <summary>
        /// Constructor for HBMWaveformCollectionVM
        /// </summary>
        /// <param name="importedWaveformCollection"> ImportedWaveformCollection instance that is associated with the imported waveform(s). </param>
        /// <param name="hbmStandardSettings"> HBM(DUT type)OhmJS001Standard instance signifies parameters taken from JS001 standard, specifically for HBM. </param>
        /// <param name="hbmDisplaySettings"> HBMDisplay instance that manages HBM display, specifically about enabling renderers. </param>
        /// <param name="parent"> The parent, within which this component resides. </param>
        /// <param name="category">The category in which this component is under. </param>
        public HBMWaveformCollectionVM(ImportedWaveformCollection importedWaveformCollection, Settings.Standard hbmStandardSettings, HBMDisplay hbmDisplaySettings, SectionHeaderVM parent, string category)
            : base(importedWaveformCollection, hbmStandardSettings, hbmDisplaySettings, parent, category)
        {
        }

        /// <summary>
        /// Returns our waveform type for this VM
        /// </summary>
        public override WaveformType WaveformType => WaveformTypeStore;

        /// <summary>
        /// Local accessor for Display settings as casted to HBMDisplay.
        /// </summary>
        protected HBMDisplay HBMDisplaySettings => DisplaySettings as HBMDisplay;
    }
}
