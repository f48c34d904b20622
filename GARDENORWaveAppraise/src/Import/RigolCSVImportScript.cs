using GARDENOR.Framework.Extensions;
using GARDENOR.Math.DataTypes;
using GARDENOR.WaveAppraise.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDENOR.WaveAppraise.Import
{
	/// <summary>
	/// Rigol oscilloscopes save a waveform as comma separated values. The first line names the columns and starts with "X"
	/// (e.g. "X,CH1,Start,Increment,"), the second gives their units, and each further line holds one sample:
	/// - "Sequence,Volt,&lt;start&gt;,&lt;increment&gt;" then "index,value" lines: a sample's time is start + index * increment;
	/// - "Second,Volt," then "time,value" lines.
	/// Only the first channel is read, as the raw (voltage) waveform; the other waveform data must be entered by the user.
	/// </summary>
	public class RigolCSVImportScript : TextImportScript
	{
		public RigolCSVImportScript(IImportScriptDataProvider importScriptDataProvider) : base(importScriptDataProvider)
		{
		}

		protected override IEnumerable<ImportedWaveform> ImportImplementation()
		{
			var importedWaveforms = new List<ImportedWaveform>();
			var lines = GetDataToParseAsString().SplitLines().ToList();
			if (lines.Count < 3 || !string.Equals(lines[0].SplitGARDENORDeliminatedString().FirstOrDefault(), "X", StringComparison.InvariantCultureIgnoreCase))
			{
				return importedWaveforms;
			}

			// The "Second" layout keeps each line's time as it is.
			double start = 0, increment = 1;
			var units = lines[1].TrimEnd(',', '\t', ' ').SplitGARDENORDeliminatedString().ToList();
			if (string.Equals(units.FirstOrDefault(), "Sequence", StringComparison.InvariantCultureIgnoreCase))
			{
				var startAndIncrement = ParseNumbers(string.Join(",", units.Skip(units.Count - 2)));
				if (units.Count < 4 || startAndIncrement == null)
				{
					return importedWaveforms;
				}
				start = startAndIncrement[0];
				increment = startAndIncrement[1];
			}
			else if (!string.Equals(units.FirstOrDefault(), "Second", StringComparison.InvariantCultureIgnoreCase))
			{
				return importedWaveforms;
			}

			var dataPoints = new List<Tuple<double, double>>();
			foreach (var numbers in lines.Skip(2).Select(ParseNumbers).TakeWhile(n => n != null && n.Length >= 2))
			{
				dataPoints.Add(new Tuple<double, double>(start + numbers[0] * increment, numbers[1]));
			}
			if (dataPoints.Any())
			{
				importedWaveforms.Add(CreateImportedWaveform(new Waveform(dataPoints, AxisType.Voltage)));
			}
			return importedWaveforms;
		}
	}
}
