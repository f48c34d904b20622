/*
 * Abstract leaf section: IsSectionHeader returns false, the opposite of SectionHeaderVM's true,
 * and each subclass decides through IsRemovable whether it can be removed.
 */
using System.Reflection;
using log4net;

namespace GARDENOR.WaveAppraise.ViewModel
{
    public abstract class SectionItemVM : SectionBaseVM
    {
        public abstract bool IsRemovable { get; }

        public override bool IsSectionHeader { get { return false; } }

        public SectionItemVM(SectionHeaderVM parent, string category) : base(parent, category) { }

        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
