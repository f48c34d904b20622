using GARDENOR.WaveAppraise.Model;
using Prism.Mvvm;
using System.Runtime.CompilerServices;

namespace GARDENOR.WaveAppraise.Import
{
	/// <summary>
	/// A waveform waiting in the staging area, where the user completes what its source did not say: type, target, current
	/// probe and voltage. The values are written to the imported waveform.
	/// </summary>
	public class StagingWaveformVM : BindableBase
	{
		public StagingWaveformVM(ImportedWaveform importedWaveform, bool completeFromSource)
		{
			ImportedWaveform = importedWaveform;
			CompleteFromSource = completeFromSource;
		}

		public ImportedWaveform ImportedWaveform { get; private set; }

		/// <summary>
		/// True when the source (an archive or XML file) described the waveform completely.
		/// </summary>
		public bool CompleteFromSource { get; private set; }

		public double Voltage { get { return ImportedWaveform.Voltage; } set { ImportedWaveform.Voltage = value; RaiseChanged(); } }

		public WaveformType Type { get { return ImportedWaveform.Type; } set { ImportedWaveform.Type = value; RaiseChanged(); } }

		public DUTType DUT { get { return ImportedWaveform.DUT; } set { ImportedWaveform.DUT = value; RaiseChanged(); } }

		public CurrentProbeType CurrentProbe { get { return ImportedWaveform.CurrentProbe; } set { ImportedWaveform.CurrentProbe = value; RaiseChanged(); } }

		private void RaiseChanged([CallerMemberName] string propertyName = null)
		{
			RaisePropertyChanged(propertyName);
			RaisePropertyChanged(nameof(IsReadyForImport));
		}

		/// <summary>
		/// True when the waveform was read without error and has a type, target, current probe and a voltage other than 0.
		/// </summary>
		public bool IsReadyForImport => ImportedWaveform.Exception == null && Type != WaveformType.Unknown && DUT != DUTType.Unknown && CurrentProbe != CurrentProbeType.Unknown && Voltage != 0;
	}
}
