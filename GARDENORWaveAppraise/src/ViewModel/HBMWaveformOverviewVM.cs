using GARDENOR.WaveAppraise.Settings;
using log4net;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// Manages GUI rendering for HBM waveforms, this would include properties, and capability on the overview GUI.
    /// </summary>
    public abstract class HBMWaveformOverviewVM : WaveformOverviewVM
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Constructor for HBMWaveformOverviewVM for Overview area component, calculation data specific for HBM.
        /// </summary>
        /// <param name="parent">Instance of SectionHeaderVM that is the parent to the current region.</param>
        public HBMWaveformOverviewVM(SectionHeaderVM parent)
            : base(parent)
        {
        }
    }
}
