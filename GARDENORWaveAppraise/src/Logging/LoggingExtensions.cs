// log4net reads its configuration from the program's .config file when the first logger is made.
[assembly: log4net.Config.XmlConfigurator]

namespace GARDENOR.WaveAppraise.Logging
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;

    using log4net;

    public static class LoggingExtensions
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly string DefaultLoggingDirectory = @"WaveAppraise\Logs";

        /// <summary>
        /// Matches names such as Log_20200101-120000.log, optionally followed by a rolled suffix
        /// like ".1". The captured group is the timestamp alone.
        /// </summary>
        private static readonly Regex RegexTimestampedLog = new Regex(@"^Log_(\d\d\d\d\d\d\d\d-\d\d\d\d\d\d)\.log\.*\d*$", RegexOptions.IgnoreCase);

        public static void CullOverflowLogs(int maxLogs)
        {
            // The base directory is the current user's roaming application data folder.
            CullOverflowLogs(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), DefaultLoggingDirectory), maxLogs);
        }

        private static void CullOverflowLogs(string logPath, int maxLogs)
        {
            // Even if configured for 1 or less, we'll persist at least one log file; the most recent...
            maxLogs = Math.Max(1, maxLogs);

            // Files that share a timestamp (the base log plus its rolled parts) are grouped, so
            // they count as one log and are kept or deleted together.
            var timestampsToLogs = new Dictionary<DateTime, List<string>>();

            // Get all files in the path
            Directory.CreateDirectory(logPath);
            foreach (var fileName in Directory.GetFiles(logPath))
            {
                // Only interested in the timestamped log files (so other stray log files that may exist in this folder aren't impacted).
                var match = RegexTimestampedLog.Match(Path.GetFileName(fileName));
                if (match.Success)
                {
                    // The regex guarantees the digit layout, but an impossible date such as month
                    // 13 still makes ParseExact throw and stops the cull.
                    var timestampForLog = DateTime.ParseExact(match.Groups[1].Value, @"yyyyMMdd-HHmmss", CultureInfo.InvariantCulture);
                    if (!timestampsToLogs.ContainsKey(timestampForLog))
                    {
                        timestampsToLogs.Add(timestampForLog, new List<string>());
                    }

                    timestampsToLogs[timestampForLog].Add(fileName);
                }
            }

            // Order the keys by timestamps descending
            var orderedTimestampKeys = timestampsToLogs.Keys.OrderByDescending(d => d).ToList();

            // If the number of timestamp keys exceeds the max, we need to cull the oldest...
            for (var i = 0; i < orderedTimestampKeys.Count; i++)
            {
                // Newest first, so the first maxLogs timestamp groups are kept and every older
                // group is deleted.
                if (i >= maxLogs)
                {
                    foreach (var logFile in timestampsToLogs[orderedTimestampKeys[i]])
                    {
                        // Give deletion a try-catch so we don't break things if it fails...
                        try
                        {
                            File.Delete(logFile);
                            Logger.Info("Deleted the overflow log '" + logFile);
                        }
                        catch (Exception e)
                        {
                            Logger.Warn("Could not delete the overflow log '" + logFile + "'", e);
                        }
                    }
                }
            }
        }
    }
}
