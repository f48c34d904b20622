/*
 * Exports the waveforms as PNG images packed into one zip archive, picked through a save dialog.
 * ExportCommand walks every waveform collection and switches the on-screen selection to each set
 * (combined mode) or to each page of each set (individual mode). It waits for rendering each time,
 * then asks the parent collection to render itself into a memory stream that becomes a zip entry.
 * The two mode flags are kept as opposites by their setters. The selection is returned to the
 * export header before the archive is saved and the chosen folder is remembered.
 */
using Ionic.Zip;
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GARDENOR.Framework.Converters;
using GARDENOR.Framework.Extensions;
using GARDENOR.WaveAppraise.Settings;
using Prism.Commands;

namespace GARDENOR.WaveAppraise.ViewModel
{
    public class ExportToImageVM : ExportBaseVM
    {
        public ExportToImageVM(Settings.Export exportSettings, SectionHeaderVM parent, string category) : base(exportSettings, parent, category)
        {
        }

        public override Uri Icon
        {
            get
            {
                return new Uri("../Styling/Resources/png.png", UriKind.Relative);
            }
        }

        public override string Title
        {
            get
            {
                return "Image";
            }
        }

        public override string ToolTip
        {
            get
            {
                return "Export data to an Image";
            }
        }

        /// <summary>
        /// Backing field for the combined mode, paired with exportIndividualWaveforms. Both setters
        /// keep the two fields opposite, so exactly one mode is on at a time.
        /// </summary>
        private bool exportCombinedWaveforms = true;

        public bool ExportCombinedWaveforms
        {
            get
            {
                return this.exportCombinedWaveforms;
            }
            set
            {
                SetProperty(ref this.exportCombinedWaveforms, value);
                // The other field is written directly rather than through SetProperty, so its
                // change is raised by hand on the next line for bound controls. For example,
                // setting this to false makes ExportIndividualWaveforms true.
                this.exportIndividualWaveforms = !this.exportCombinedWaveforms;
                RaisePropertyChanged(nameof(ExportIndividualWaveforms));
            }
        }

        private bool exportIndividualWaveforms = false;

        public bool ExportIndividualWaveforms
        {
            get
            {
                return this.exportIndividualWaveforms;
            }
            set
            {
                SetProperty(ref this.exportIndividualWaveforms, value);
                this.exportCombinedWaveforms = !this.exportIndividualWaveforms;
                RaisePropertyChanged(nameof(ExportCombinedWaveforms));
            }
        }

        public DelegateCommand ExportCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.DefaultExt = "zip";
                    saveFileDialog.Filter = "Zip file (*.zip)|*.zip";
                    // The suggested name states the mode and a timestamp to the second, so two
                    // exports started within the same second propose the same name.
                    saveFileDialog.FileName = "Exported " + (ExportCombinedWaveforms ? "Average" : "Individual") + " Waveform Data " + System.DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".zip";
                    saveFileDialog.InitialDirectory = this.ExportSettings.LastSaveDirectory;
                    bool? saveResult = saveFileDialog.ShowDialog();

                    // A cancelled dialog returns false and skips the whole export.
                    if (saveResult.Value && !String.IsNullOrWhiteSpace(saveFileDialog.FileName))
                    {
                        // A new archive is built in memory and written only by Save, which replaces
                        // an existing file, so a failed export leaves no partial archive.
                        ZipFile saveZipFile = new ZipFile();
                        // The entry streams are kept until after Save, because the archive reads
                        // each entry's stream when it saves. They are disposed only in the finally
                        // block.
                        List<MemoryStream> streams = new List<MemoryStream>();

                        // The progress dialog is shown before any selection changes and is closed
                        // in the finally block, so it also closes when the export throws. The
                        // exception still propagates.
                        InProgressDialogVM inProgressDialogVM = new InProgressDialogVM("Exporting To Image...", "Exporting waveforms to images, please wait.  (The screen will temporarily switch to each waveform during this process)", new List<Action<DialogResult, DialogVM>>());
                        ShowDialogVM(inProgressDialogVM);

                        try
                        {
                            if (ExportCombinedWaveforms)
                            {
                                foreach (WaveformCollectionVM wcvm in this.ExportHeaderVM.WaveformCollectionVMs)
                                {
                                    // A collection is selected only when it has subsections. An
                                    // empty collection produces no images and leaves the screen as
                                    // it is.
                                    if (wcvm.SubSections.Any())
                                    {
                                        this.ExportHeaderVM.MainVM.SelectedSection = wcvm;
                                        // Each selection change is followed by a render wait,
                                        // because the image is taken from what the collection
                                        // currently draws. Without the wait the picture could show
                                        // the previous selection.
                                        RenderExtensions.WaitForRenderToComplete();
                                    }
                                    foreach (SectionBaseVM series in wcvm.SubSections)
                                    {
                                        wcvm.SelectedSection = series;
                                        RenderExtensions.WaitForRenderToComplete();
                                        // The image comes from the parent collection, rendering
                                        // whichever set was just selected, and is named after that
                                        // set.
                                        MemoryStream newStream = AddProcessedWaveformAsPNGToZip(saveZipFile, series, wcvm);
                                        streams.Add(newStream);
                                    }
                                }
                            }

                            else if (ExportIndividualWaveforms)
                            {
                                foreach (WaveformCollectionVM wcvm in this.ExportHeaderVM.WaveformCollectionVMs)
                                {
                                    if (wcvm.SubSections.Any())
                                    {
                                        this.ExportHeaderVM.MainVM.SelectedSection = wcvm;
                                        RenderExtensions.WaitForRenderToComplete();
                                    }
                                    foreach (SectionBaseVM series in wcvm.SubSections)
                                    {
                                        wcvm.SelectedSection = series;
                                        RenderExtensions.WaitForRenderToComplete();
                                        // Individual mode goes one level deeper. Each page of a
                                        // set is selected in turn, so a set with three pages
                                        // yields three entries.
                                        foreach (SectionBaseVM innerSeries in (series as WaveformSetVM).SubSections)
                                        {
                                            (series as WaveformSetVM).SelectedSection = innerSeries;
                                            RenderExtensions.WaitForRenderToComplete();
                                            MemoryStream newStream = AddProcessedWaveformAsPNGToZip(saveZipFile, innerSeries, wcvm);
                                            streams.Add(newStream);
                                        }
                                    }
                                }
                            }

                            else
                            {
                                // The setters never leave both flags false, so this branch is not
                                // reached through them.
                                throw new NotImplementedException();
                            }

                            // Returns the main view to the export header before saving, undoing
                            // the selection changes made while rendering.
                            this.ExportHeaderVM.MainVM.SelectedSection = this.ExportHeaderVM;
                            RenderExtensions.WaitForRenderToComplete();

                            saveZipFile.Save(saveFileDialog.FileName);
                            // The folder is stored only after a successful save and becomes the
                            // dialog's starting folder on the next export.
                            ExportSettings.LastSaveDirectory = System.IO.Path.GetDirectoryName(saveFileDialog.FileName);
                        }
                        finally
                        {
                            // Disposed whether or not Save ran. When an earlier step throws,
                            // nothing has been written to disk.
                            if (saveZipFile != null)
                            {
                                saveZipFile.Dispose();
                            }
                            foreach (MemoryStream stream in streams)
                            {
                                if (stream != null)
                                {
                                    stream.Dispose();
                                }
                            }

                            inProgressDialogVM.ExecuteDialogResultVMCommand.Execute(new DialogResultVM(DialogResult.Ok));
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Adds one PNG entry named after the waveform. For example, a voltage of 500 gives
        /// "_+0500", -500 gives "_-0500" because the sign comes from formatting, and 0 gives
        /// "_0000". Pages add their position in the set, so the seventh page gives "_007". Two entries
        /// with the same name make AddEntry throw.
        /// </summary>
        private static MemoryStream AddProcessedWaveformAsPNGToZip(ZipFile saveZipFile, SectionBaseVM sbvm, WaveformCollectionVM parentWCVM)
        {
            string fileName = String.Empty;

            if (sbvm is WaveformSetVM)
            {
                var wsvm = (sbvm as WaveformSetVM);
                // Sets are named by type, device description and signed voltage, with no page
                // number. In individual mode the pages take the other branch and get a page
                // number.
                fileName =
                    wsvm.WaveformType.ToString() + "_" +
                    (EnumDisplayDescriptionConverter.GetDescription(wsvm.DUTType)) +
                    (wsvm.Voltage > 0 ? "_+" : "_") + wsvm.Voltage.ToString("0000", System.Globalization.CultureInfo.InvariantCulture) + ".png";
            }
            else
            {
                var wpvm = (sbvm as WaveformPageVM);
                fileName =
                    wpvm.WaveformType.ToString() + "_" +
                    (EnumDisplayDescriptionConverter.GetDescription(wpvm.DUTType)) +
                    (wpvm.Voltage > 0 ? "_+" : "_") + wpvm.Voltage.ToString("0000", System.Globalization.CultureInfo.InvariantCulture) + "_" +
                    (wpvm.IndexInParentSubSections() + 1).ToString("000") + ".png";
            }

            // The stream is left open and returned, because the archive reads it only at Save. The
            // caller disposes it afterwards.
            MemoryStream stream = SaveProcessedWaveformAsPNGToStream(sbvm, parentWCVM);
            saveZipFile.AddEntry(fileName, stream);

            return stream;
        }

        private static MemoryStream SaveProcessedWaveformAsPNGToStream(SectionBaseVM sbvm, WaveformCollectionVM parentWCVM)
        {
            // Every image is requested at the same 1024 by 682 size, whatever set or page is
            // shown.
            int RenderWidth = 1024;
            int RenderHeight = 682;

            MemoryStream stream = new MemoryStream();

            parentWCVM.SaveProcessedWaveformAsPNGToStream(RenderWidth, RenderHeight, stream);

            stream.Flush();
            // Rewinding is needed because rendering leaves the position at the end of the written
            // data. If the position stayed there, the archive would read nothing and store an
            // empty entry.
            stream.Position = 0;

            return stream;
        }

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
