using GARDENOR.Framework.Extensions;
using GARDENOR.Math.DataTypes;
using GARDENOR.WaveAppraise.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GARDENOR.WaveAppraise.Import
{
	/// <summary>
	/// Serves as a base class for the import scripts that read their data as text.
	/// </summary>
	public abstract class TextImportScript : ImportScript
	{
		public TextImportScript(IImportScriptDataProvider importScriptDataProvider) : base(importScriptDataProvider)
		{
		}

		/// <summary>
		/// Matches when the data gives at least one waveform.
		/// </summary>
		public override bool FormatMatches()
		{
			return Waveforms.Any();
		}

		/// <summary>
		/// Reads the whole data source as text.
		/// </summary>
		protected string GetDataToParseAsString()
		{
			using (var reader = new StreamReader(ImportScriptDataProvider.GetDataToParse()))
			{
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// A new imported waveform of the data source, dated with the file's last write time.
		/// </summary>
		protected ImportedWaveform CreateImportedWaveform(Waveform rawWaveform)
		{
			ImportedWaveform waveform = new ImportedWaveform(rawWaveform, ImportScriptDataProvider.URI, null);

			// The date is only set for real files; a URI not on disk keeps no date.
			if (File.Exists(ImportScriptDataProvider.URI))
			{
				// File information could highlight date of creation attributes
				waveform.Date = File.GetLastWriteTime(ImportScriptDataProvider.URI);
			}
			return waveform;
		}

		/// <summary>
		/// Returns the longest run of consecutive lines that each hold exactly two numbers (x, y), or an empty list when no
		/// line does. Headers and other lines end a run.
		/// </summary>
		protected IEnumerable<Tuple<double, double>> GetLargestContinguousGroupOfDataPoints(IEnumerable<string> lines)
		{
			var largestGroup = new List<Tuple<double, double>>();
			var group = new List<Tuple<double, double>>();
			foreach (var line in lines)
			{
				var numbers = ParseNumbers(line);
				if (numbers != null && numbers.Length == 2)
				{
					group.Add(new Tuple<double, double>(numbers[0], numbers[1]));
					if (group.Count > largestGroup.Count)
					{
						largestGroup = group;
					}
				}
				else { group = new List<Tuple<double, double>>(); }
			}
			return largestGroup;
		}

		/// <summary>
		/// The numbers of a line whose fields are separated by commas or tabs (a trailing separator is ignored), read with
		/// the invariant culture; null when a field is not a number or the line holds none.
		/// </summary>
		protected static double[] ParseNumbers(string line)
		{
			var fields = line.TrimEnd(',', '\t', ' ').SplitGARDENORDeliminatedString().ToArray();
			var numbers = new double[fields.Length];
			for (int i = 0; i < fields.Length; i++)
			{
				if (!double.TryParse(fields[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]))
				{
					return null;
				}
			}
			return numbers.Length > 0 ? numbers : null;
		}
	}
}
