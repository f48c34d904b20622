/*
 * Checks that settings saved to an XML file load back with the same values, and that a missing,
 * unreadable or partly invalid file yields the defaults. Each test instance works in its own temp
 * folder named with a fresh GUID. The file sits one level deeper in "sub", so saving is expected
 * to create the missing folder. Dispose deletes the folder recursively.
 */
namespace WaveAppraise.Tests.Settings
{
    using System;
    using System.IO;
    using Xunit;
    using AppSettings = GARDENOR.WaveAppraise.Settings.Settings;

    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets a separate folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "WaveAppraiseSettingsTests-" + Guid.NewGuid().ToString("N"));
        private string SettingsFile => Path.Combine(folder, "sub", "Settings.xml");

        public void Dispose()
        {
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        /// <summary>
        /// Checks one value from each settings section, so a failed load into any section shows up.
        /// </summary>
        private static void AssertDefaults(AppSettings settings)
        {
            Assert.True(settings.Window.StartMaximized);
            Assert.Equal(100, settings.Logging.MaxInstances);
            // The default voltage patterns are one newline-separated string of eight entries.
            Assert.Equal(8, settings.Import.AutoParseVoltageRegularExpressions.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length);
            Assert.Equal("Letter", settings.Export.PDFPageFormat);
            Assert.NotNull(settings.ImportDefaults);
            Assert.Equal(40e-9, settings.HBM0OhmJS001Standard.PeakCurrentDerivationOffsetTime);
            Assert.Equal(90, settings.HBM500OhmJS001Standard.RiseTimeStopThresholdPercent);
            Assert.Equal(6000, settings.CDMJS002Standard.HighBandwidthThresholdMegahertz);
            Assert.Equal(500e-9, settings.HBMDisplay.ChartMaximumTime);
            Assert.Equal(-1e-9, settings.CDMDisplay.ChartMinimumTime);
            Assert.Equal(DateTime.MinValue, settings.License.LastActivationCheck);
        }

        [Fact]
        public void SavedSettingsLoadBack()
        {
            // No file exists yet, so the first construction gives the defaults.
            var settings = new AppSettings(SettingsFile);
            AssertDefaults(settings);
            settings.HBM0OhmJS001Standard.FindDoublePeak = true;
            settings.HBM0OhmJS001Standard.ZeroOffsetCutoffTime = -5e-9;
            // NaN, a negative time and the newline in "a\nb" check that special doubles, signed
            // values and line breaks survive the round trip.
            settings.CDMDisplay.ChartMaximumTime = double.NaN;
            settings.Export.PDFPageFormat = "A4";
            settings.Import.AutoParseVoltageRegularExpressions = "a\nb";
            settings.License.LastActivationCheck = new DateTime(2020, 1, 2, 3, 4, 5);
            settings.Window.StartMaximized = false;
            settings.Save();

            var loaded = new AppSettings(SettingsFile);

            Assert.True(loaded.HBM0OhmJS001Standard.FindDoublePeak);
            Assert.Equal(-5e-9, loaded.HBM0OhmJS001Standard.ZeroOffsetCutoffTime);
            // A value left unchanged keeps its default after loading.
            Assert.Equal(40e-9, loaded.HBM0OhmJS001Standard.PeakCurrentDerivationOffsetTime);
            Assert.True(double.IsNaN(loaded.CDMDisplay.ChartMaximumTime));
            Assert.Equal("A4", loaded.Export.PDFPageFormat);
            Assert.Equal("a\nb", loaded.Import.AutoParseVoltageRegularExpressions);
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), loaded.License.LastActivationCheck);
            Assert.False(loaded.Window.StartMaximized);
        }

        /// <summary>
        /// The third case is well-formed XML whose boolean can't be parsed; the defaults are still
        /// expected.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("this is not XML")]
        [InlineData("<Settings><Window><StartMaximized>maybe</StartMaximized></Window><HBMDisplay /></Settings>")]
        public void MissingOrCorruptFileGivesTheDefaults(string content)
        {
            // A null case writes no file at all.
            if (content != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
                File.WriteAllText(SettingsFile, content);
            }

            AssertDefaults(new AppSettings(SettingsFile));
        }
    }
}
