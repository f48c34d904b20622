namespace WaveAppraise.Tests.Updates
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Xml.Linq;
    using GARDENOR.WaveAppraise.Updates;
    using Xunit;

    /// <summary>
    /// Writing the test host's config file runs alone: other tests read that file (XmlSerializer, for one) and fail on a half-written file.
    /// </summary>
    [CollectionDefinition(nameof(UpdateExtensionsTests), DisableParallelization = true)]
    [Collection(nameof(UpdateExtensionsTests))]
    public class UpdateExtensionsTests
    {
        /// <summary>
        /// The check reads the config file of the running program, here the test host's, so the setting is written there.
        /// </summary>
        private static void SetUpdateServerAddress(string address)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove("UpdateServerAddress");
            config.AppSettings.Settings.Add("UpdateServerAddress", address);
            config.Save(ConfigurationSaveMode.Modified);
        }

        [Fact]
        public void LatestVersionIsComparedWithTheRunningOne()
        {
            var file = Path.Combine(Path.GetTempPath(), "WaveAppraiseLatestVersion-" + Guid.NewGuid().ToString("N") + ".xml");
            var running = typeof(UpdateExtensions).Assembly.GetName().Version;
            var newer = new Version(running.Major, running.Minor + 1, 0, 0);
            try
            {
                SetUpdateServerAddress(new Uri(file).AbsoluteUri);
                new XElement("LatestVersion", new XElement("Version", newer), new XElement("ReleaseDate", "2030-01-02")).Save(file);
                var info = UpdateExtensions.RetrieveLatestVersionInfoFromGARDENOR();
                Assert.False(info.UpToDate);
                Assert.Equal(newer, info.CurrentVersion);
                Assert.Equal(new DateTime(2030, 1, 2), info.CurrentVersionReleaseDate);

                new XElement("LatestVersion", new XElement("Version", running), new XElement("ReleaseDate", "2030-01-02")).Save(file);
                Assert.True(UpdateExtensions.RetrieveLatestVersionInfoFromGARDENOR().UpToDate);
            }
            finally
            {
                SetUpdateServerAddress(string.Empty);
                File.Delete(file);
            }
        }
    }
}
