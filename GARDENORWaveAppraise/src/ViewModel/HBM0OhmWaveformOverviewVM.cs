using log4net;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// Manages GUI rendering for HBM 0 Ohm waveforms, this would include properties, and capability on the overview GUI.
    /// </summary>
    public class HBM0OhmWaveformOverviewVM : HBMWaveformOverviewVM
    {
        /// <summary>
        /// This subclass adds no behaviour; it exists so the 0 Ohm collection can create an
        /// overview type of its own.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// HBM0OhmWaveformOverviewVM for Overview area component, calculation data specific for HBM 0 Ohm.
        /// </summary>
        public HBM0OhmWaveformOverviewVM(SectionHeaderVM parent)
            : base(parent)
        {
        }
    }
}
