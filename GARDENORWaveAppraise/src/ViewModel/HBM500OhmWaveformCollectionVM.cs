using GARDENOR.WaveAppraise.Calculation;
using GARDENOR.WaveAppraise.Calculation.HBM500OhmJS001;
using GARDENOR.WaveAppraise.Model;
using GARDENOR.WaveAppraise.Settings;
using System;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// Used to hold calculation, waveform, display and other related settings for 500 Ohm HBM waveforms.
    /// This class adds functionality to WaveformCollectionVM that is specific to 500 Ohm HBM waveforms.
    /// </summary>
    public class HBM500OhmWaveformCollectionVM : HBMWaveformCollectionVM
    {
        /// <summary>
        /// The constant matches the DUT type passed to the collection in the constructor, so the
        /// view model and its model report the same type.
        /// </summary>
        private const DUTType DUTTypeStore = DUTType.Resistor500Ohm;

        /// <summary>
        /// Constructor for HBM500OhmWaveformCollectionVM
        /// </summary>
        /// <param name="hbmStandardSettings"> HBM500OhmJS001Standard instance signifies parameters taken from JS001 standard, specifically for 500 Ohm HBM. </param>
        /// <param name="hbmDisplaySettings"> HBMDisplay instance that manages HBM display, specifically about enabling renderers. </param>
        /// <param name="parent"> The parent, within which this component resides. </param>
        /// <param name="category"> The category in which this component is under. </param>
        public HBM500OhmWaveformCollectionVM(HBM500OhmJS001Standard hbmStandardSettings, HBMDisplay hbmDisplaySettings, SectionHeaderVM parent, string category)
            : base(new ImportedWaveformCollection(WaveformType.HBM, DUTType.Resistor500Ohm), hbmStandardSettings, hbmDisplaySettings, parent, category)
        {
        }

        /// <summary>
        /// Returns our DUT Type for this VM
        /// </summary>
        public override DUTType DUTType => DUTTypeStore;

        /// <summary>
        /// Holds the file path to find the respective Icon.
        /// </summary>
        public override Uri Icon => new Uri("../Styling/Resources/HBM500.png", UriKind.Relative);

        /// <summary>
        /// Local accessor for Standard settings as casted to HBM500OhmJS001Standard.
        /// </summary>
        private HBM500OhmJS001Standard HBMStandardSettings => StandardSettings as HBM500OhmJS001Standard;

        /// <summary>
        /// Creates an instance of HBM500OhmWaveformOverviewVM and returns it.
        /// </summary>
        /// <returns> HBM500OhmWaveformOverviewVM instance, specific to handle Overview operations for HBM500Ohm calculation data. </returns>
        protected override WaveformOverviewVM GenerateWaveformOverviewVM() => new HBM500OhmWaveformOverviewVM(this);

        /// <summary>
        /// Creates an instance of HBM500OhmJS001CalculationManager and returns it.
        /// </summary>
        /// <returns> HBM500OhmJS001CalculationManager instance, specific to handle calculations for HBM500Ohm data. </returns>
        protected override WaveAppraiseCalculationManager GenerateCalculationManager() =>
            new HBM500OhmJS001CalculationManager(HBMStandardSettings, HBMDisplaySettings);
    }
}
