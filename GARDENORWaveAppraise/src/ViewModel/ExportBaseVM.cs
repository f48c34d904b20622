/*
 * Abstract base for export section items. It stores the export settings passed at construction and
 * marks every export item as not removable. It also gives subclasses a typed view of their parent
 * as an export header.
 */
using GARDENOR.WaveAppraise.Settings;
using log4net;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    public abstract class ExportBaseVM : SectionItemVM
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ExportBaseVM(Settings.Export exportSettings, SectionHeaderVM parent, string category) : base(parent, category)
        {
            ExportSettings = exportSettings;
        }

        #region Public Properties

        public override bool IsRemovable => false;

        #endregion

        #region Protected Properties

        /// <summary>
        /// The as cast yields null, rather than throwing, when the parent is some other header
        /// type.
        /// </summary>
        protected ExportHeaderVM ExportHeaderVM => Parent as ExportHeaderVM;

        protected Settings.Export ExportSettings { get; private set; }

        #endregion
    }
}
