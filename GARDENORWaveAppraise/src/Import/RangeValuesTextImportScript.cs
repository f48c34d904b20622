using GARDENOR.Framework.Extensions;
using GARDENOR.Math.DataTypes;
using GARDENOR.WaveAppraise.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDENOR.WaveAppraise.Import
{
	/// <summary>
	/// Text with one sample value per line, after "name,value" lines that give the range of the time axis: "Start" and
	/// "Stop" (names in any case, values in seconds) are the times of the first and last sample, and the samples are spread
	/// evenly between them. Other lines are skipped. Needs both times and at least two samples, e.g.
	/// "Start,-1E-08", "Stop,9E-08", "0.012", "0.015", ...
	/// The samples become the raw (voltage) waveform; the other waveform data must be entered by the user.
	/// </summary>
	public class RangeValuesTextImportScript : TextImportScript
	{
		public RangeValuesTextImportScript(IImportScriptDataProvider importScriptDataProvider) : base(importScriptDataProvider)
		{
		}

		protected override IEnumerable<ImportedWaveform> ImportImplementation()
		{
			var importedWaveforms = new List<ImportedWaveform>();
			var range = new Dictionary<string, double>(StringComparer.InvariantCultureIgnoreCase);
			var values = new List<double>();
			foreach (var line in GetDataToParseAsString().SplitLines())
			{
				var fields = line.SplitGARDENORDeliminatedString().ToList();
				var numbers = ParseNumbers(line);
				if (numbers != null && numbers.Length == 1)
				{
					values.Add(numbers[0]);
				}
				else if (fields.Count == 2 && (numbers = ParseNumbers(fields[1])) != null)
				{
					range[fields[0]] = numbers[0];
				}
			}

			double start, stop;
			if (range.TryGetValue("Start", out start) && range.TryGetValue("Stop", out stop) && values.Count > 1)
			{
				var dataPoints = values.Select((value, i) => new Tuple<double, double>(start + (stop - start) * i / (values.Count - 1), value));
				importedWaveforms.Add(CreateImportedWaveform(new Waveform(dataPoints, AxisType.Voltage)));
			}
			return importedWaveforms;
		}
	}
}
