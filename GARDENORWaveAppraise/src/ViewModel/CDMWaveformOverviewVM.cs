/*
 * Abstract base shared by the small- and large-target CDM overview view models. It only passes the
 * parent section on.
 */
using log4net;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    public abstract class CDMWaveformOverviewVM : WaveformOverviewVM
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public CDMWaveformOverviewVM(SectionHeaderVM parent) : base(parent) { }
    }
}
