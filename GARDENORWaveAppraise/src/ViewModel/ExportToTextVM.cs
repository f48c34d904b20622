using CsvHelper;
using GARDENOR.WaveAppraise.Model;
using GARDENOR.WaveAppraise.Settings;
using log4net;
using Microsoft.Win32;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace GARDENOR.WaveAppraise.ViewModel
{
    /// <summary>
    /// Manages logic related to Exporting as Text, which includes assigning properties for the Export workflow.
    /// </summary>
    public class ExportToTextVM : ExportBaseVM
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// These two flags are kept as opposite values, so exactly one export mode is selected at a
        /// time and combined is the default.
        /// </summary>
        private bool exportCombinedWaveforms = true;
        private bool exportIndividualWaveforms = false;

        /// <summary>
        /// Constructor for ExportToTextVM - general interaction component
        /// </summary>
        /// <param name="exportSettings"> The settings instance for settings such as auto opening. </param>
        /// <param name="parent"> The parent, within which this component resides. </param>
        /// <param name="category"> The category in which this component is under </param>
        public ExportToTextVM(GARDENOR.WaveAppraise.Settings.Export exportSettings, SectionHeaderVM parent, string category)
            : base(exportSettings, parent, category)
        {
        }

        /// <summary>
        /// Holds the file path to find the respective Icon.
        /// </summary>
        public override Uri Icon => new Uri("../Styling/Resources/text.png", UriKind.Relative);

        /// <summary>
        /// Holds the file type name.
        /// </summary>
        public override string Title => "Text";

        /// <summary>
        /// Holds the text of the tool-tip.
        /// </summary>
        public override string ToolTip => "Export data to a Text file";

        /// <summary>
        /// Holds the option to export the combined waveforms.
        /// </summary>
        public bool ExportCombinedWaveforms
        {
            get
            {
                return exportCombinedWaveforms;
            }
            set
            {
                // Setting one option writes the opposite value straight into the other backing
                // field and raises its change by name, so two-way bindings to both radio options
                // stay consistent without recursing through the other setter.
                SetProperty(ref exportCombinedWaveforms, value, nameof(ExportCombinedWaveforms));
                exportIndividualWaveforms = !exportCombinedWaveforms;
                RaisePropertyChanged("ExportIndividualWaveforms");
            }
        }

        /// <summary>
        /// Holds the option to export the individual waveforms.
        /// </summary>
        public bool ExportIndividualWaveforms
        {
            get
            {
                return exportIndividualWaveforms;
            }
            set
            {
                // This mirrors the combined setter; the other field is set directly so that its
                // setter does not run and flip this one back.
                SetProperty(ref exportIndividualWaveforms, value, nameof(ExportIndividualWaveforms));
                exportCombinedWaveforms = !exportIndividualWaveforms;
                RaisePropertyChanged("ExportCombinedWaveforms");
            }
        }

        /// <summary>
        /// Holds the option to automatically open the exported file.
        /// </summary>
        public bool AutoOpen
        {
            get
            {
                // The value is stored in the shared export settings rather than in this view
                // model, so it persists with the other export settings.
                return ExportSettings.TextAutoOpen;
            }
            set
            {
                ExportSettings.TextAutoOpen = value;
            }
        }

        /// <summary>
        /// Instantiates an instance of SaveFileDialog for the user to choose the export file, then
        /// writes a header record followed by one record per exported waveform to CSV.
        /// Each waveform property is passed into the CsvWriter.WriteField method,
        /// which converts the value into the equivalent string. Pipeline outputs are appended as extra columns.
        /// </summary>
        public DelegateCommand ExportCommand => new DelegateCommand(() =>
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                DefaultExt = "csv",
                Filter = "CSV (Comma delimited) (*.csv)|*.csv",
                FileName = "Exported " + (ExportCombinedWaveforms ? "Average" : "Individual") + " Waveform Data "
                    + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".csv",
                InitialDirectory = ExportSettings.LastSaveDirectory
            };

            // ShowDialog returns a nullable bool; reading Value assumes the dialog always yields
            // true or false.
            bool? result = saveFileDialog.ShowDialog();
            if (result.Value && !string.IsNullOrWhiteSpace(saveFileDialog.FileName))
            {
                // Add in our outputs after the waveform properties as columns.
                //  Go through the waveforms selected for export and build a list of outputs across everything we've got.
                HashSet<string> pipelineOutputKeys = new HashSet<string>();
                foreach (ImportedWaveformCollection importedWaveformCollection in ExportHeaderVM.WaveformCollections)
                {
                    foreach (ImportedWaveformSet importedWaveformSet in importedWaveformCollection.WaveformSets)
                    {
                        //  A given calculation session should have pretty much everything in it's pipeline outputs cache, I think.  At least based on the collection of interest.
                        //  So just get all of the keys from the combined waveform.
                        if (importedWaveformSet.CombinedWaveform.PipelineOutputCache != null)
                        {
                            // Column keys are gathered only from each set's combined waveform
                            // cache, so an output present only on individual waveforms gets no
                            // column.
                            foreach (KeyValuePair<string, object> output in importedWaveformSet.CombinedWaveform.PipelineOutputCache)
                            {
                                // Only scalar values that CsvHelper can write as a single field
                                // become columns; collections and other objects in the cache are
                                // skipped.
                                if (output.Value is double || output.Value is bool || output.Value is int || output.Value is string)
                                {
                                    // The set removes duplicates, so a key shared by many sets
                                    // produces one column.
                                    pipelineOutputKeys.Add(output.Key);
                                }
                            }
                        }
                    }
                }

                // Fill in the CSV file with each Imported Waveform as a row, sectioned by the available properties as columns
                using (StreamWriter streamWriter = new StreamWriter(saveFileDialog.FileName))
                using (CsvWriter csv = new CsvWriter(streamWriter))
                {
                    // Header Record
                    csv.WriteField("Type");
                    csv.WriteField("DUT");
                    csv.WriteField("Voltage");
                    csv.WriteField("Date");
                    csv.WriteField("Attenuation");
                    csv.WriteField("CurrentProbe");
                    csv.WriteField("PulseCount");
                    csv.WriteField("PulseNumber");
                    csv.WriteField("TesterModel");
                    csv.WriteField("TesterSerialNumber");
                    csv.WriteField("OscilloscopeChannel");
                    csv.WriteField("OscilloscopeBandwidthMegahertz");
                    csv.WriteField("OscilloscopeModel");
                    csv.WriteField("OscilloscopeSerialNumber");
                    csv.WriteField("OscilloscopeCalibrationDueDate");
                    csv.WriteField("Operator");
                    csv.WriteField("CDMHead");
                    csv.WriteField("FullPathName");
                    csv.WriteField("ArchiveFullPathName");
                    //  Write out the list of outputs as extra columns.  This will be unordered with respect to the other columns obviously, but that's of lesser importance in this case.
                    foreach (string heading in pipelineOutputKeys)
                        csv.WriteField(heading.Replace(" Output", string.Empty));
                    // The header row ends here; the data rows must write the fixed fields in this
                    // same order, followed by the output keys iterated from the same set.
                    csv.NextRecord();

                    // For each Waveform Collection (Resistor or HBM, for example)
                    foreach (ImportedWaveformCollection collection in ExportHeaderVM.WaveformCollections)
                    {
                        // For each Waveform Set (Voltage Level)
                        foreach (ImportedWaveformSet waveformSet in collection.WaveformSets)
                        {
                            // A fresh list is built for each set so rows from one voltage level
                            // never carry over to the next.
                            List<ImportedWaveform> exportWaveforms = new List<ImportedWaveform>();

                            // consider the export settings to add to the list of exportable waveforms
                            if (ExportCombinedWaveforms)
                            {
                                exportWaveforms.Add(waveformSet.CombinedWaveform);
                            }
                            else if (ExportIndividualWaveforms)
                            {
                                exportWaveforms.AddRange(waveformSet.IndividualWaveforms);
                            }
                            else
                                throw new NotImplementedException("The case where neither the combined nor individual waveforms should be exported has not been implemented yet.");

                            // Add a row for each exportable waveform and its properties.
                            foreach (ImportedWaveform importedWaveform in exportWaveforms)
                            {
                                csv.WriteField(importedWaveform.Type);
                                csv.WriteField(importedWaveform.DUT);
                                csv.WriteField(importedWaveform.Voltage);
                                csv.WriteField(importedWaveform.Date);
                                csv.WriteField(importedWaveform.Attenuation);
                                csv.WriteField(importedWaveform.CurrentProbe);
                                csv.WriteField(importedWaveform.PulseCount);
                                csv.WriteField(importedWaveform.PulseNumber);
                                csv.WriteField(importedWaveform.TesterModel);
                                csv.WriteField(importedWaveform.TesterSerialNumber);
                                csv.WriteField(importedWaveform.OscilloscopeChannel);
                                csv.WriteField(importedWaveform.OscilloscopeBandwidthMegahertz);
                                csv.WriteField(importedWaveform.OscilloscopeModel);
                                csv.WriteField(importedWaveform.OscilloscopeSerialNumber);
                                csv.WriteField(importedWaveform.OscilloscopeCalibrationDueDate);
                                csv.WriteField(importedWaveform.Operator);
                                csv.WriteField(importedWaveform.CDMHead);
                                csv.WriteField(importedWaveform.FullPathName);
                                csv.WriteField(importedWaveform.ArchiveFullPathName);
                                //  Grab the pipeline outputs as well.
                                foreach (string key in pipelineOutputKeys)
                                {
                                    // A waveform missing a key still writes an empty field, which
                                    // keeps every later column aligned with its header.
                                    if (importedWaveform.PipelineOutputCache != null && importedWaveform.PipelineOutputCache.ContainsKey(key))
                                        csv.WriteField(importedWaveform.PipelineOutputCache[key]);
                                    else
                                        csv.WriteField(string.Empty);
                                }
                                csv.NextRecord();
                            }
                        }
                    }
                }

                // The directory is remembered only after the file has been written, so a failed
                // write leaves the previous location in place.
                ExportSettings.LastSaveDirectory = Path.GetDirectoryName(saveFileDialog.FileName);

                if (AutoOpen)
                {
                    // Process.Start opens the CSV with whatever program the shell associates with
                    // the extension.
                    Process.Start(saveFileDialog.FileName);
                }
            }
        });
    }
}
