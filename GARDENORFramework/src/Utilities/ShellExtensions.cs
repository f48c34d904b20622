using System;
using System.Diagnostics;

namespace GARDENOR.Framework.Utilities
{
    public static class ShellExtensions
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Runs the command through the command shell, waits for it to end and returns what it
        /// wrote to standard output. When the command cannot be run, the error text is returned.
        /// </summary>
        public static string ExecuteCommandSync(string command)
        {
            try
            {
                var startInfo = new ProcessStartInfo("cmd", "/c " + command)
                {
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                using (var process = Process.Start(startInfo))
                {
                    var output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return output;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("Could not run the command: " + command, ex);
                return ex.Message;
            }
        }
    }
}
