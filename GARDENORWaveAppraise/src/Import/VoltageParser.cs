using GARDENOR.Framework.Extensions;
using GARDENOR.Framework.Units;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace GARDENOR.WaveAppraise.Import
{
	/// <summary>
	/// Parses voltages from text using a set of regular expressions.
	/// </summary>
	public class VoltageParser
	{
		private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		private List<Regex> regexPatterns = new List<Regex>();
		/// <summary>
		/// Each non-blank line of the input is compiled as its own pattern; patterns are tried
		/// later in the order the lines appear.
		/// </summary>
		public VoltageParser(string voltageRegularExpressions)
		{
			if (!string.IsNullOrWhiteSpace(voltageRegularExpressions))
			{
				using (var reader = new StringReader(voltageRegularExpressions))
				{
					var line = reader.ReadLine();
					while (line != null)
					{
						// A line that fails to compile is logged and skipped, so one bad pattern
						// never stops the others from loading.
						try
						{
							if (!string.IsNullOrWhiteSpace(line))
							{
								var newRegex = new Regex(line);
								if (IsRegularExpressionValid(newRegex))
								{
									regexPatterns.Add(newRegex);
								}
								else { Logger.Warn("The Regex expression '" + line + "' was not valid and will be skipped."); }
							}
						}
						catch (Exception e)
						{
							Logger.Warn("An unexpected exception occurred while parsing the Regex expression '" + line + "', it will be skipped.", e);
						}
						line = reader.ReadLine();
					}
				}
			}
			// An empty or whitespace input leaves the list empty, so every later parse returns
			// null.
			if (!regexPatterns.Any())
			{
				Logger.Warn("No voltage regular expressions were found, so no voltages can be parsed.");
			}
		}

		/// <summary>
		/// Returns the first voltage that both matches a pattern and parses as an SI number; a
		/// pattern whose capture fails to parse falls through to the next one.
		/// </summary>
		public double? ParseAbsoluteVoltage(string voltageString)
		{
			foreach (var pattern in regexPatterns)
			{
				var match = pattern.Match(voltageString);
				if (match.Success)
				{
					// Group 1 always exists here because the constructor only keeps patterns with
					// exactly one capture group.
					var voltageValue = match.Groups[1].Value;

					// This cleanup step is probably not needed but should work if a textual description is like -3500 KV gets simplified to -3500 kV
					voltageValue = voltageValue.Replace('K', 'k');

					double voltageAbsParsed = default(double);
					if (SINumber.TryParse(voltageValue, out voltageAbsParsed))
					{
						Logger.Debug($"Successfully parsed the abs voltage {voltageAbsParsed} from the string '{voltageString}'");
						return voltageAbsParsed;
					}
				}
			}
			Logger.Info("Unable to parse the abs voltage from the string '" + voltageString + "'");
			return null;
		}

		/// <summary>
		/// Checks that the input regex expression has exactly two groups of matches.  The first group is the entire regex pattern, the second group must contain the extracted voltage value.
		/// </summary>
		/// <param name="regex"></param>
		/// <returns>True if regex has two groups of matches, otherwise false.</returns>
		private static bool IsRegularExpressionValid(Regex regex)
		{
			var matchingGroups = regex.GetGroupNumbers();
			// Group 0 is the whole match, so a count of 2 means exactly one capture group; a
			// pattern with two captures is rejected.
			return matchingGroups.Count() == 2;
		}
	}
}
