using GARDENOR.WaveAppraise.Calculation;
using GARDENOR.WaveAppraise.Calculation.HBM0OhmJS001;
using GARDENOR.WaveAppraise.Model;
using GARDENOR.WaveAppraise.Settings;
using System;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// Used to hold calculation, waveform, display and other related settings for 0 Ohm HBM waveforms.
    /// This class adds functionality to WaveformCollectionVM that is specific to 0 Ohm HBM waveforms.
    /// </summary>
    public class HBM0OhmWaveformCollectionVM : HBMWaveformCollectionVM
    {
        /// <summary>
        /// The constant matches the DUT type passed to the collection in the constructor, so the
        /// view model and its model report the same type.
        /// </summary>
        private const DUTType DUTTypeStore = DUTType.Resistor0Ohm;

        /// <summary>
        /// Constructor for HBM0OhmWaveformCollectionVM
        /// </summary>
        /// <param name="hbmStandardSettings"> HBM0OhmJS001Standard instance signifies parameters taken from JS001 standard, specifically for 0 Ohm HBM. </param>
        /// <param name="hbmDisplaySettings"> HBMDisplay instance that manages HBM display, specifically about enabling renderers. </param>
        /// <param name="parent"> The parent, within which this component resides. </param>
        /// <param name="category"> The category in which this component is under. </param>
        public HBM0OhmWaveformCollectionVM(HBM0OhmJS001Standard hbmStandardSettings, HBMDisplay hbmDisplaySettings, SectionHeaderVM parent, string category)
            : base(new ImportedWaveformCollection(WaveformType.HBM, DUTType.Resistor0Ohm), hbmStandardSettings, hbmDisplaySettings, parent, category)
        {
        }

        /// <summary>
        /// Returns our DUT Type for this VM
        /// </summary>
        public override DUTType DUTType => DUTTypeStore;

        /// <summary>
        /// Holds the file path to find the respective Icon.
        /// </summary>
        public override Uri Icon => new Uri("../Styling/Resources/HBM0.png", UriKind.Relative);

        /// <summary>
        /// Local accessor for Standard settings as casted to HBM0OhmJS001Standard.
        /// </summary>
        private HBM0OhmJS001Standard HBMStandardSettings => StandardSettings as HBM0OhmJS001Standard;

        /// <summary>
        /// Creates an instance of HBM0OhmWaveformOverviewVM and returns it.
        /// </summary>
        /// <returns> HBM0OhmWaveformOverviewVM instance, specific to handle Overview operations for HBM0Ohm calculation data. </returns>
        protected override WaveformOverviewVM GenerateWaveformOverviewVM() => new HBM0OhmWaveformOverviewVM(this);

        /// <summary>
        /// Creates an instance of HBM0OhmJS001CalculationManager and returns it.
        /// </summary>
        /// <returns> HBM0OhmJS001CalculationManager instance, specific to handle calculations for HBM0Ohm data. </returns>
        protected override WaveAppraiseCalculationManager GenerateCalculationManager() =>
            new HBM0OhmJS001CalculationManager(HBMStandardSettings, HBMDisplaySettings);
    }
}
