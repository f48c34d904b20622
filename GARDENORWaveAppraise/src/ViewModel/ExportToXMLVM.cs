using GARDENOR.WaveAppraise.Export;
using GARDENOR.WaveAppraise.Settings;
using log4net;
using Microsoft.Win32;
using Prism.Commands;
using System;
using System.Linq;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// Manages logic related to Exporting as XML, which includes assigning properties for the Export workflow
    /// </summary>
    public class ExportToXMLVM : ExportBaseVM
    {
        /// <summary>
        /// The logger records failures of the XML export below.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Constructor for ExportToXMLVM - general interaction component
        /// </summary>
        /// <param name="exportSettings"> The settings instance for exportsettings such as auto opening </param>
        /// <param name="parent"> The parent, within which this component resides </param>
        /// <param name="category"> The category in which this component is under </param>
        public ExportToXMLVM(GARDENOR.WaveAppraise.Settings.Export exportSettings, SectionHeaderVM parent, string category)
            : base(exportSettings, parent, category)
        {
        }

        /// <summary>
        /// Holds the file path to find the respective Icon
        /// </summary>
        public override Uri Icon => new Uri("../Styling/Resources/xml.png", UriKind.Relative);

        /// <summary>
        /// Holds the file type name
        /// </summary>
        public override string Title => "XML";

        /// <summary>
        /// Holds the text of the tool-tip
        /// </summary>
        public override string ToolTip => "Export data to a XML";

        /// <summary>
        /// Instantiates a new SaveFileDialog and triggers the export and save of the selected waveforms.
        /// </summary>
        public DelegateCommand ExportCommand => new DelegateCommand(() =>
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                DefaultExt = "zip",
                Filter = "zip (*.zip)|*.zip",
                FileName = "Exported Waveform Data XML" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".zip",
                InitialDirectory = ExportSettings.LastSaveDirectory
            };

            // Cancelling the dialog gives false, which skips the export and the progress dialog
            // entirely.
            bool? result = saveFileDialog.ShowDialog();
            if (result.Value && !string.IsNullOrWhiteSpace(saveFileDialog.FileName))
            {
                // Create and launch dialog to notify the user export is working in the background.
                InProgressDialogVM inProgressDialogVM = new InProgressDialogVM("Exporting To XML...",
                    "Exporting waveforms to XML, please wait.",
                    new System.Collections.Generic.List<Action<DialogResult, DialogVM>>());
                // The progress dialog is non-modal, so it is shown before the export begins and
                // closed in the finally block.
                ShowDialogVM(inProgressDialogVM);

                // Now export the selected waveforms.  This is in a try/finally to ensure that we close our in progress dialog afterwards
                try
                {
                    // The export runs on the calling thread, so the interface waits until it
                    // returns; the output is always compressed to match the zip file type.
                    WaveXMLExportScript.ExportWaveforms(
                        ExportHeaderVM.WaveformCollectionVMs.Select((wcvm) => wcvm.ImportedWaveformCollection).ToList(),
                        saveFileDialog.FileName,
                        true/*Always compress.*/);

                    // Now set the last save directory for the user.
                    ExportSettings.LastSaveDirectory = System.IO.Path.GetDirectoryName(saveFileDialog.FileName);
                }
                catch (Exception e)
                {
                    // Errors are logged and shown to the user; the last save directory is left
                    // unchanged when this happens.
                    Logger.Error("An unexpected error occurred while exporting to XML", e);
                    System.Windows.MessageBox.Show("The XML export failed: " + e.Message, "Export Failed", System.Windows.MessageBoxButton.OK);
                }
                finally
                {
                    // Close the export notification regardless of success or failure.
                    inProgressDialogVM.ExecuteDialogResultVMCommand.Execute(new DialogResultVM(DialogResult.Ok));
                }
            }
        });
    }
}
