/*
 * Overview view model for small-target CDM waveforms. It adds only a logger and passes its parent
 * to the CDM base.
 */
using log4net;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    public class CDMSmallTargetWaveformOverviewVM : CDMWaveformOverviewVM
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public CDMSmallTargetWaveformOverviewVM(SectionHeaderVM parent) : base(parent)
        { }
    }
}
