/*
 * Overview view model for large-target CDM waveforms. It adds only a class logger and forwards its
 * parent to the CDM overview base.
 */
using log4net;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    public class CDMLargeTargetWaveformOverviewVM : CDMWaveformOverviewVM
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public CDMLargeTargetWaveformOverviewVM(SectionHeaderVM parent) : base(parent) 
        { }
    }
}
