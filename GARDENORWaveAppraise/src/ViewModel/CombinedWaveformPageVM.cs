/*
 * Concrete overview view model deriving directly from the general waveform overview rather than
 * the CDM one. It adds only a logger and forwards its parent.
 */
using log4net;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    public class CombinedWaveformPageVM : WaveformOverviewVM
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public CombinedWaveformPageVM(SectionHeaderVM parent) : base(parent) { }
    }
}
