/*
 * Chooses an import script for each source by its lower-cased URI suffix and by whether the
 * script's FormatMatches accepts the content, then pairs every imported waveform with a flag. The
 * flag is true for the .zip, .wavex and .xml scripts and false for the CSV and text scripts. A
 * source that no script accepts gives one waveform carrying a NotSupportedException. An exception
 * while choosing a script is logged, and that source then gives no waveforms.
 */
using GARDENOR.WaveAppraise.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDENOR.WaveAppraise.Import
{
	/// <summary>
	/// Helper methods for working with import of waveforms.
	/// </summary>
	public static class ImportExtensions
	{
		private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Opens the waveforms contained in the specified files, determining the format of each file from its extension and contents.
		/// </summary>
		/// <param name="fullPathNames"></param>
		public static IEnumerable<Tuple<ImportedWaveform, bool>> OpenWaveformsFromFiles(IEnumerable<string> fullPathNames)
		{
			// Results are appended in the order of the paths, so a file that gives no waveforms
			// makes the result shorter than the path list.
			List<Tuple<ImportedWaveform, bool>> importedWithValidationFlags = new List<Tuple<ImportedWaveform, bool>>();
			foreach (var pathName in fullPathNames)
			{
				importedWithValidationFlags.AddRange(OpenWaveformsFromDataProvider(new FileDataProvider(pathName)));

			}
			return importedWithValidationFlags;
		}

		public static IEnumerable<Tuple<ImportedWaveform, bool>> OpenWaveformsFromDataProvider(IImportScriptDataProvider importScriptDataProvider)
		{
			// Lower-casing makes the suffix test case-insensitive, so "DATA.ZIP" takes the .zip
			// branch.
			var lowerCase = importScriptDataProvider.URI.ToLowerInvariant();
			try
			{
				// A .zip is tried as WaveXML, then as Maestro verification, and never reaches the
				// text scripts below.
				if (lowerCase.EndsWith(".zip"))
				{
					var importScript = new WaveXMLImportScript(importScriptDataProvider);
					if (importScript.FormatMatches())
					{
						return importScript.Waveforms.Select(w => new Tuple<ImportedWaveform, bool>(w, true));
					}

					var maestroVerificationImportScript = new MaestroVerificationImportScript(importScriptDataProvider);
					if (maestroVerificationImportScript.FormatMatches())
					{
						return maestroVerificationImportScript.Waveforms.Select(w => new Tuple<ImportedWaveform, bool>(w, true));
					}

					return new List<Tuple<ImportedWaveform, bool>>() { new Tuple<ImportedWaveform, bool>(new ImportedWaveform(new NotSupportedException("The waveform contained in '" + importScriptDataProvider.URI + "' could not be imported because it is not supported yet."), importScriptDataProvider.URI, null), false) };
				}
				else if (lowerCase.EndsWith(".wavex"))
				{
					// FormatMatches is not called here, so a failed import still comes back as the
					// one error record that ImportScript.Import builds.
					var importScript = new WaveXMLImportScript(importScriptDataProvider);
					return importScript.Waveforms.Select(w => new Tuple<ImportedWaveform, bool>(w, true));
				}
				else if (lowerCase.EndsWith(".xml"))
				{
					var importScript = new ScimitarXMLImportScript(importScriptDataProvider);
					return importScript.Waveforms.Select(w => new Tuple<ImportedWaveform, bool>(w, true));
				}
				else if (lowerCase.EndsWith(".csv"))
				{
					// A .csv that this script rejects (no _<digits>V_ in the file name, or no
					// parsed points) falls through to the text scripts below, as does any other
					// extension.
					var importScript = new JalneTorImportScript(importScriptDataProvider);
					if (importScript.FormatMatches())
					{
						return importScript.Waveforms.Select(w => new Tuple<ImportedWaveform, bool>(w, false));
					}
				}

				// This section will attempt to open all other formats such as:
				// - Rigol CSV format
				// - Comma delimited set of data points
				// - Similar format as CSV but with lines in front that contain important waveform data like the range of values

				var rigolCSVScript = new RigolCSVImportScript(importScriptDataProvider);
				// The first script that accepts wins. DataPointsTextImportScript accepts any
				// content that yields one waveform of more than 10 points, so
				// RangeValuesTextImportScript only sees sources it rejects.
				if (rigolCSVScript.FormatMatches())
				{
					return rigolCSVScript.Waveforms.Select(w => new Tuple<ImportedWaveform, bool>(w, false));
				}
				// FormatMatches parses once and caches the result, so Waveforms reuses that parse.
				var dataPointsScript = new DataPointsTextImportScript(importScriptDataProvider);
				if (dataPointsScript.FormatMatches())
				{
					return dataPointsScript.Waveforms.Select(w => new Tuple<ImportedWaveform, bool>(w, false));
				}
				var rangeScript = new RangeValuesTextImportScript(importScriptDataProvider);
				if (rangeScript.FormatMatches())
				{
					return rangeScript.Waveforms.Select(w => new Tuple<ImportedWaveform, bool>(w, false));
				}
				return new List<Tuple<ImportedWaveform, bool>>() { new Tuple<ImportedWaveform, bool>(new ImportedWaveform(new NotSupportedException("The waveform contained in '" + importScriptDataProvider.URI + "' could not be imported because it is not supported yet."), importScriptDataProvider.URI, null), false) };
			}
			catch (Exception ex)
			{
				Logger.Warn($"An unexpected exception occurred while attempting to import the file {importScriptDataProvider.URI}", ex);
				return new List<Tuple<ImportedWaveform, bool>>();
			}
		}
	}
}
