using GARDENOR.WaveAppraise.Model;
using Prism.Mvvm;
using System;
using System.Collections.Generic;

namespace GARDENOR.WaveAppraise.Import
{
	/// <summary>
	/// Serves as a base class for all the import script's that are available for import.
	/// </summary>
	public abstract class ImportScript : BindableBase
	{
		/// <summary>
		/// Method looks for matches of the IO that it supports.
		/// </summary>
		public abstract bool FormatMatches();

		private List<ImportedWaveform> waveforms;
		/// <summary>
		/// The waveforms that are imported.
		/// </summary>
		public IEnumerable<ImportedWaveform> Waveforms
		{
			// The import runs lazily on first access. If ImportImplementation throws, the
			// waveforms hold one record that carries the exception.
			get
			{
				if (waveforms == null)
				{
					Import();
				}
				return waveforms.AsReadOnly();
			}
		}

		protected IImportScriptDataProvider ImportScriptDataProvider { get; private set; }
		private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		protected abstract IEnumerable<ImportedWaveform> ImportImplementation();

		public ImportScript(IImportScriptDataProvider importScriptDataProvider)
		{
			this.ImportScriptDataProvider = importScriptDataProvider;
		}

		/// <summary>
		/// Exceptions are logged, and a failed import gives one record that carries the exception,
		/// as the import scripts record a failure of the whole source.
		/// </summary>
		public void Import()
		{
			try
			{
				waveforms = new List<ImportedWaveform>(ImportImplementation());
			}
			catch (Exception e)
			{
				Logger.Error("An unexpected exception occurred while attempting to import the Waveforms", e);
				waveforms = new List<ImportedWaveform> { new ImportedWaveform(e, ImportScriptDataProvider.URI, null) };
			}
		}
	}
}
