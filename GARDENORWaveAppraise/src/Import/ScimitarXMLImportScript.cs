using GARDENOR.WaveAppraise.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GARDENOR.WaveAppraise.Import
{
	/// <summary>
	/// Reads a Scimitar XML file: one or more Waveform elements anywhere under its root, each with the data elements of
	/// a WaveX waveform (WaveformType, DUTType, Voltage, CurrentProbe, Attenuation, Date, ... as WaveXMLExportScript writes
	/// them) and its own YAxisType and DataPoints (DataPoint with X and Y).
	/// </summary>
	public class ScimitarXMLImportScript : ImportScript
	{
		public ScimitarXMLImportScript(IImportScriptDataProvider importScriptDataProvider) : base(importScriptDataProvider)
		{
		}

		public override bool FormatMatches()
		{
			return Waveforms.Any(w => w.Exception == null);
		}

		/// <summary>
		/// A file that cannot be read, or holds no waveform, gives one error record.
		/// </summary>
		protected override IEnumerable<ImportedWaveform> ImportImplementation()
		{
			List<ImportedWaveform> result = new List<ImportedWaveform>();
			try
			{
				foreach (XElement xwaveform in XDocument.Load(ImportScriptDataProvider.GetDataToParse()).Root.Descendants("Waveform"))
				{
					result.Add(WaveXMLImportScript.CreateImportedWaveform(xwaveform, WaveXMLImportScript.ReadMathWaveform(xwaveform), ImportScriptDataProvider.URI, null));
				}
				if (!result.Any())
				{
					throw new InvalidDataException("The file holds no Waveform element.");
				}
			}
			catch (Exception ex)
			{
				result.Clear();
				result.Add(new ImportedWaveform(ex, ImportScriptDataProvider.URI, null));
			}
			return result;
		}
	}
}
