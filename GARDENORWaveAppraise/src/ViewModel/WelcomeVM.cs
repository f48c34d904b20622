using log4net;
using System;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// The start page: the latest news (the update check puts its message in front) and the
    /// sample data.
    /// </summary>
    public class WelcomeVM : SectionItemVM
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public WelcomeVM(SectionHeaderVM parent, string category) : base(parent, category)
        {
        }

        /// <summary>
        /// Written only while MainVM is being built, before any view binds to it.
        /// </summary>
        public string LatestNews { get; set; } = string.Empty;

        public override bool IsRemovable => false;

        public override Uri Icon => null;

        public override string Title => "Welcome";

        public override string ToolTip => "News about Wave Appraise, and sample data to try it with";
    }
}
