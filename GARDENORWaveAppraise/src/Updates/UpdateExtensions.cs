using System;
using System.Configuration;
using System.Net;
using System.Reflection;
using System.Xml.Linq;

namespace GARDENOR.WaveAppraise.Updates
{
    public static class UpdateExtensions
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Asks GARDENOR's update server for the latest version: downloads the latest-version document
        /// (&lt;LatestVersion&gt; with &lt;Version&gt; and &lt;ReleaseDate&gt;) from the address in the
        /// appSettings entry "UpdateServerAddress" of the program's config file, read afresh on each call,
        /// and compares its version with the running one.
        /// Returns null when no address is set or the document cannot be retrieved or read. Never throws.
        /// </summary>
        public static LatestVersionInfo RetrieveLatestVersionInfoFromGARDENOR()
        {
            string address = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["UpdateServerAddress"]?.Value;
            if (string.IsNullOrEmpty(address))
            {
                Logger.Info("No update server address is set, so the latest version could not be retrieved.");
                return null;
            }

            try
            {
                XElement document;
                using (var client = new WebClient())
                using (var stream = client.OpenRead(address))
                {
                    document = XElement.Load(stream);
                }

                var latestVersion = Version.Parse((string)document.Element("Version"));
                return new LatestVersionInfo
                {
                    UpToDate = Assembly.GetExecutingAssembly().GetName().Version >= latestVersion,
                    CurrentVersion = latestVersion,
                    CurrentVersionReleaseDate = (DateTime)document.Element("ReleaseDate"),
                };
            }
            catch (Exception ex)
            {
                Logger.Error("The latest version could not be retrieved from " + address, ex);
                return null;
            }
        }
    }
}
