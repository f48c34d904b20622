using GARDENOR.Framework.Extensions;
using GARDENOR.Math.DataTypes;
using GARDENOR.WaveAppraise.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace GARDENOR.WaveAppraise.Import
{
	/// <summary>
	/// Some JalneTor waveforms are stored in comma separated value files.  There are two columns, time and voltage.
	/// There are no preceding lines that give information about the waveform and the voltage must be extracted from the filename.
	/// </summary>
	public class JalneTorImportScript : TextImportScript
	{
		private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Regex expression that checks for a pattern that has _[VOLTAGE]V_ in it.
		/// </summary>
		private static Regex regexFilenameVoltage = new Regex(@"_(\d+)V_", RegexOptions.IgnoreCase);

		public JalneTorImportScript(IImportScriptDataProvider importScriptDataProvider) : base(importScriptDataProvider)
		{
		}

		public override bool FormatMatches()
		{
			return ImportImplementation().Any();
		}

		protected override IEnumerable<ImportedWaveform> ImportImplementation()
		{
			var importedWaveforms = new List<ImportedWaveform>();
			// Only the file name without extension is searched, so "_3500V_" in a folder name has
			// no effect.
			var regexMatch = regexFilenameVoltage.Match(Path.GetFileNameWithoutExtension(ImportScriptDataProvider.URI));
			if (regexMatch.Success)
			{
				try
				{
					// The digit capture can still overflow int; that exception, like any other
					// here, is logged and an empty list is returned.
					int voltage = int.Parse(regexMatch.Groups[1].Value);
					// Any occurrence of "negative" in the name, in any case, flips the sign;
					// "board_500V_negative" gives -500.
					if (Path.GetFileNameWithoutExtension(ImportScriptDataProvider.URI).ToLowerInvariant().Contains("negative"))
					{
						voltage = voltage * -1; // If we see Negative we assume the voltage is negative.
					}
					List<Tuple<double, double>> newDataPoints = new List<Tuple<double, double>>();
					var separators = new char[] { ',' };
					var dataToParse = GetDataToParseAsString();
					var dataLines = dataToParse.SplitLines();
					foreach (var line in dataLines)
					{
						// Lines that do not have exactly two comma-separated numbers, such as
						// headers, are skipped silently.
						var splitLine = line.Split(separators);
						if (splitLine.Count() == 2)
						{
							double xValue;
							// Read with the invariant culture, so the decimal separator is a point
							// on any machine.
							if (double.TryParse(splitLine[0], NumberStyles.Float, CultureInfo.InvariantCulture, out xValue))
							{
								double yValue;
								if (double.TryParse(splitLine[1], NumberStyles.Float, CultureInfo.InvariantCulture, out yValue))
								{
									newDataPoints.Add(new Tuple<double, double>(xValue, yValue));
								}
							}
						}
					}

					// A matching file name with no parsable lines yields an empty list, which
					// makes FormatMatches return false.
					if (newDataPoints.Any())
					{
						var rawWaveform = new Waveform(newDataPoints, AxisType.Voltage);
						// Probe, DUT, pulse count, attenuation and type are fixed because the file
						// itself holds no such information.
						ImportedWaveform waveform = new ImportedWaveform(rawWaveform, ImportScriptDataProvider.URI, null)
						{
							Voltage = voltage,
							CurrentProbe = CurrentProbeType.CDM,
							PulseCount = 1,
							DUT = DUTType.SmallTarget,
							Attenuation = 0,
							Type = WaveformType.CDM
						};
						if (File.Exists(ImportScriptDataProvider.URI))
						{
							// File information could highlight date of creation attributes
							waveform.Date = File.GetLastWriteTime(ImportScriptDataProvider.URI);
						}
						importedWaveforms.Add(waveform);
					}
				}
				catch (Exception e)
				{
					Logger.Error(e);
				}
			}

			return importedWaveforms;
		}
	}
}
