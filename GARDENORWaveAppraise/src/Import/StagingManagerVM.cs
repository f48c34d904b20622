using GARDENOR.WaveAppraise.Model;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace GARDENOR.WaveAppraise.Import
{
	/// <summary>
	/// Holds the waveforms opened for import until the import is finished. Each opened waveform is staged with the flag that
	/// tells whether its source described it completely; one without a voltage gets the voltage from its file name when the
	/// Import settings ask for it. Waveforms that could not be read are shown but not imported.
	/// </summary>
	public class StagingManagerVM : BindableBase
	{
		private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private readonly Settings.Import importSettings;
		private readonly ObservableCollection<StagingWaveformVM> stagingWaveformVMs = new ObservableCollection<StagingWaveformVM>();
		private ICommand openWaveformsFromFilesCommand;
		private ICommand closeAllStagingWaveformVMsCommand;

		/// <summary>
		/// The import defaults hold no values yet.
		/// </summary>
		public StagingManagerVM(Settings.Import importSettings, Settings.ImportDefaults importDefaults)
		{
			this.importSettings = importSettings;
		}

		public IEnumerable<StagingWaveformVM> StagingWaveformVMs => stagingWaveformVMs;

		/// <summary>
		/// True when a waveform was read and every waveform read is ready for import.
		/// </summary>
		public bool AllAreReadyForImport => stagingWaveformVMs.Any(vm => vm.ImportedWaveform.Exception == null) && stagingWaveformVMs.Where(vm => vm.ImportedWaveform.Exception == null).All(vm => vm.IsReadyForImport);

		public bool AllAreCompleteFromSource => stagingWaveformVMs.All(vm => vm.CompleteFromSource);

		/// <summary>
		/// The waveforms that are ready for import.
		/// </summary>
		public IEnumerable<ImportedWaveform> GenerateFinalWaveforms()
		{
			return stagingWaveformVMs.Where(vm => vm.IsReadyForImport).Select(vm => vm.ImportedWaveform).ToList();
		}

		/// <summary>
		/// Asks for waveform files, starting in the last open directory, and stages them.
		/// </summary>
		public ICommand OpenWaveformsFromFilesCommand => openWaveformsFromFilesCommand ?? (openWaveformsFromFilesCommand = new DelegateCommand(() =>
		{
			var dialog = new Microsoft.Win32.OpenFileDialog
			{
				Multiselect = true,
				InitialDirectory = importSettings.LastOpenDirectory,
				Filter = "Waveform files (*.zip;*.wavex;*.xml;*.csv;*.txt)|*.zip;*.wavex;*.xml;*.csv;*.txt|All files (*.*)|*.*"
			};
			if (dialog.ShowDialog() == true)
			{
				OpenWaveformsFromFiles(dialog.FileNames);
			}
		}));

		public ICommand CloseAllStagingWaveformVMsCommand => closeAllStagingWaveformVMsCommand ?? (closeAllStagingWaveformVMsCommand = new DelegateCommand(() =>
		{
			stagingWaveformVMs.Clear();
			RaisePropertyChanged(nameof(AllAreReadyForImport));
		}));

		/// <summary>
		/// Opens the waveforms in the files and stages them.
		/// </summary>
		public void OpenWaveformsFromFiles(IEnumerable<string> fullPathNames)
		{
			VoltageParser voltageParser = importSettings.AutoParseFilenameVoltages ? new VoltageParser(importSettings.AutoParseVoltageRegularExpressions) : null;
			foreach (Tuple<ImportedWaveform, bool> importedWithFlag in ImportExtensions.OpenWaveformsFromFiles(fullPathNames))
			{
				StagingWaveformVM stagingWaveformVM = new StagingWaveformVM(importedWithFlag.Item1, importedWithFlag.Item2);
				if (voltageParser != null && stagingWaveformVM.Voltage == 0 && stagingWaveformVM.ImportedWaveform.FullPathName != null)
				{
					string fileName = Path.GetFileNameWithoutExtension(stagingWaveformVM.ImportedWaveform.FullPathName);
					double? voltage = voltageParser.ParseAbsoluteVoltage(fileName);
					if (voltage.HasValue)
					{
						// The name gives the magnitude; the sign is that of the waveform's largest excursion.
						stagingWaveformVM.Voltage = stagingWaveformVM.ImportedWaveform.RawWaveform?.DataPoints.Aggregate(0.0, (m, p) => System.Math.Abs(p.Item2) > System.Math.Abs(m) ? p.Item2 : m) < 0 ? -voltage.Value : voltage.Value;
					}
				}
				stagingWaveformVM.PropertyChanged += (sender, e) =>
				{
					if (e.PropertyName == nameof(StagingWaveformVM.IsReadyForImport))
					{
						RaisePropertyChanged(nameof(AllAreReadyForImport));
					}
				};
				stagingWaveformVMs.Add(stagingWaveformVM);
			}
			Logger.Info($"{stagingWaveformVMs.Count} waveforms are staged for import");
			RaisePropertyChanged(nameof(AllAreReadyForImport));
		}
	}
}
