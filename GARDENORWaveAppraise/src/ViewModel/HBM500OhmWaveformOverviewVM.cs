using log4net;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// Manages GUI rendering for HBM 500 Ohm waveforms, this would include properties, and capability on the overview GUI.
    /// </summary>
    public class HBM500OhmWaveformOverviewVM : HBMWaveformOverviewVM
    {
        /// <summary>
        /// This subclass adds no behaviour; it exists so the 500 Ohm collection can create an
        /// overview type of its own.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Constructor for HBM500OhmWaveformOverviewVM for Overview area component, calculation data specific for HBM 500 Ohm.
        /// </summary>
        /// <param name="parent">Instance of SectionHeaderVM that is the parent to the current region.</param>
        public HBM500OhmWaveformOverviewVM(SectionHeaderVM parent)
            : base(parent)
        {
        }
    }
}
