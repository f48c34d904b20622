using GARDENOR.WaveAppraise.Settings;
using log4net;
using System;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// Manages logic related to assigning Spreadsheet property.
    /// </summary>
    public class ExportToSpreadsheetVM : ExportBaseVM
    {
        /// <summary>
        /// The logger is declared here but nothing in this class writes to it.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Constructor for ExportToSpreadsheetVM - general interaction component
        /// </summary>
        /// <param name="exportSettings"> The settings instance for settings such as auto opening. </param>
        /// <param name="parent"> The parent, within which this component resides. </param>
        /// <param name="category"> The category in which this component is under </param>
        public ExportToSpreadsheetVM(GARDENOR.WaveAppraise.Settings.Export exportSettings, SectionHeaderVM parent, string category)
            : base(exportSettings, parent, category)
        {
        }

        /// <summary>
        /// Holds the file path to find the respective Icon
        /// </summary>
        public override Uri Icon => new Uri("../Styling/Resources/spreadsheet.png", UriKind.Relative);

        /// <summary>
        /// Holds the file type name
        /// </summary>
        public override string Title => "Excel";

        /// <summary>
        /// Holds the text of the tool-tip
        /// </summary>
        public override string ToolTip => "Export data to an Excel spreadsheet";
    }
}
