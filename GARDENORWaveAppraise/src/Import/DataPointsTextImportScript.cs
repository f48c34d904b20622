using GARDENOR.Framework.Extensions;
using GARDENOR.Math.DataTypes;
using GARDENOR.WaveAppraise.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDENOR.WaveAppraise.Import
{
	/// <summary>
	/// Import script for waveforms that contain data points as comma separated values.
	/// </summary>
	public class DataPointsTextImportScript : TextImportScript
	{
		private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Holds the result of the first parse so FormatMatches and the Waveforms getter do not
		/// read and parse the data twice.
		/// </summary>
		private List<ImportedWaveform> cachedImportedWaveform = null;

		public DataPointsTextImportScript(IImportScriptDataProvider importScriptDataProvider) : base(importScriptDataProvider)
		{
		}

		/// <summary>
		/// Returns true only for exactly one waveform with more than ten points, so short or empty
		/// text is left to later import scripts.
		/// </summary>
		public override bool FormatMatches()
		{
			var importedWaveform = ImportImplementation();
			// We assume if it has lots of data points and is a single waveform, it can be imported by this import script
			if (importedWaveform.Count() == 1 && importedWaveform.First().RawWaveform.DataPoints.Count() > 10)
			{
				return true;
			}
			return false;
		}

		protected override IEnumerable<ImportedWaveform> ImportImplementation()
		{
			if (cachedImportedWaveform == null)
			{
				var dataToParse = GetDataToParseAsString();
				var dataLines = dataToParse.SplitLines();
				var dataPoints = GetLargestContinguousGroupOfDataPoints(dataLines);
				// No contiguous points gives an empty list, which is also cached so the empty
				// result is not recomputed.
				if (dataPoints.Count() > 0)
				{
					var rawWaveform = new Waveform(dataPoints);
					ImportedWaveform waveform = CreateImportedWaveform(rawWaveform);
					cachedImportedWaveform = new List<ImportedWaveform>() { waveform };
				}
				else { cachedImportedWaveform = new List<ImportedWaveform>(); }
			}

			return cachedImportedWaveform;
		}
	}
}
