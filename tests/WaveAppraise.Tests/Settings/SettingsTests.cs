namespace WaveAppraise.Tests.Settings
{
    using System;
    using System.IO;
    using System.Linq;
    using GARDENOR.Framework.Utilities;
    using GARDENOR.WaveAppraise.Settings;
    using Xunit;
    using AppSettings = GARDENOR.WaveAppraise.Settings.Settings;

    public class SettingsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "WaveAppraiseSettingsTests-" + Guid.NewGuid().ToString("N"));
        private string SettingsFile => Path.Combine(folder, "sub", "Settings.xml");

        public void Dispose()
        {
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        private static void AssertDefaults(AppSettings settings)
        {
            Assert.True(settings.Window.StartMaximized);
            Assert.Equal(100, settings.Logging.MaxInstances);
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
            var settings = new AppSettings(SettingsFile);
            AssertDefaults(settings);
            settings.HBM0OhmJS001Standard.FindDoublePeak = true;
            settings.HBM0OhmJS001Standard.ZeroOffsetCutoffTime = -5e-9;
            settings.CDMDisplay.ChartMaximumTime = double.NaN;
            settings.Export.PDFPageFormat = "A4";
            settings.Import.AutoParseVoltageRegularExpressions = "a\nb";
            settings.License.LastActivationCheck = new DateTime(2020, 1, 2, 3, 4, 5);
            settings.Window.StartMaximized = false;
            settings.Save();

            var loaded = new AppSettings(SettingsFile);

            Assert.True(loaded.HBM0OhmJS001Standard.FindDoublePeak);
            Assert.Equal(-5e-9, loaded.HBM0OhmJS001Standard.ZeroOffsetCutoffTime);
            Assert.Equal(40e-9, loaded.HBM0OhmJS001Standard.PeakCurrentDerivationOffsetTime);
            Assert.True(double.IsNaN(loaded.CDMDisplay.ChartMaximumTime));
            Assert.Equal("A4", loaded.Export.PDFPageFormat);
            Assert.Equal("a\nb", loaded.Import.AutoParseVoltageRegularExpressions);
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), loaded.License.LastActivationCheck);
            Assert.False(loaded.Window.StartMaximized);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("this is not XML")]
        [InlineData("<Settings><Window><StartMaximized>maybe</StartMaximized></Window><HBMDisplay /></Settings>")]
        public void MissingOrCorruptFileGivesTheDefaults(string content)
        {
            if (content != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
                File.WriteAllText(SettingsFile, content);
            }

            AssertDefaults(new AppSettings(SettingsFile));
        }

        [Theory]
        [InlineData(typeof(Export))]
        [InlineData(typeof(Import))]
        [InlineData(typeof(Window))]
        [InlineData(typeof(Logging))]
        [InlineData(typeof(CDMDisplay))]
        [InlineData(typeof(HBMDisplay))]
        [InlineData(typeof(CDMJS002Standard))]
        [InlineData(typeof(HBM0OhmJS001Standard))]
        [InlineData(typeof(HBM500OhmJS001Standard))]
        public void ResettingInPlaceRestoresEveryProperty(Type type)
        {
            var fresh = (SettingsCollection)Activator.CreateInstance(type);
            var changed = (SettingsCollection)Activator.CreateInstance(type);
            var properties = type.GetProperties().Where(p => p.CanWrite).ToList();
            foreach (var property in properties)
            {
                object other = property.PropertyType == typeof(bool) ? (object)!(bool)property.GetValue(changed)
                             : property.PropertyType == typeof(string) ? "changed"
                             : Convert.ChangeType(12345, property.PropertyType);
                property.SetValue(changed, other);
            }

            changed.SetDefaults();

            Assert.All(properties, p => Assert.Equal(p.GetValue(fresh), p.GetValue(changed)));
        }
    }
}
