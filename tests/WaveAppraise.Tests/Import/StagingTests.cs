/*
 * Runs the import staging path: the voltage parser built from the default import settings reads
 * volts from file names. The staging manager view model opens text files, fills in what it can
 * from the name and the samples, and reports readiness only once every required field is set. Each
 * test writes a temporary comma-separated file, opens it and deletes it straight after, so the
 * staged data must already be read by the time the file is gone.
 */
using System.IO;
using System.Linq;
using GARDENOR.WaveAppraise.Import;
using GARDENOR.WaveAppraise.Model;
using Xunit;

namespace WaveAppraise.Tests.Import
{
    public class StagingTests
    {
        /// <summary>
        /// The cases mix prefixes, separators and a kilovolt suffix: "2.5 KV" is expected as 2500,
        /// a negative prefix still yields a positive value, and a name holding only a counter gives
        /// null.
        /// </summary>
        [Theory]
        [InlineData("pin 500 volts", 500.0)]
        [InlineData("neg2000_x", 2000.0)]
        [InlineData("Tek-3500", 3500.0)]
        [InlineData("P1500", 1500.0)]
        [InlineData("2.5 KV", 2500.0)]
        [InlineData("tek0001", null)]
        public void VoltageParserReadsTheAbsoluteVoltageFromAFileName(string fileName, double? voltage)
        {
            Assert.Equal(voltage, new VoltageParser(new GARDENOR.WaveAppraise.Settings.Import().AutoParseVoltageRegularExpressions).ParseAbsoluteVoltage(fileName));
        }

        [Fact]
        public void StagedTextWaveformTakesItsVoltageFromTheNameAndIsReadyOnceDescribed()
        {
            string path = Path.Combine(Path.GetTempPath(), "2kV_staging.txt");
            // Twelve rows of time,value pairs, time i·1e-10 and a flat 0.5, so the name "2kV" is
            // the only source of the voltage.
            File.WriteAllText(path, string.Join("\n", Enumerable.Range(0, 12).Select(i => i + "e-10,0.5")));
            var staging = new StagingManagerVM(new GARDENOR.WaveAppraise.Settings.Import(), new GARDENOR.WaveAppraise.Settings.ImportDefaults());
            int readyChanges = 0;
            // Counts only the notifications for AllAreReadyForImport.
            staging.PropertyChanged += (s, e) => readyChanges += e.PropertyName == nameof(staging.AllAreReadyForImport) ? 1 : 0;

            staging.OpenWaveformsFromFiles(new[] { path });
            File.Delete(path);
            var staged = staging.StagingWaveformVMs.Single();

            Assert.Equal(2000, staged.Voltage);
            // Until type, target and probe are set the waveform is neither ready nor complete from
            // its source, and GenerateFinalWaveforms yields nothing.
            Assert.False(staging.AllAreReadyForImport);
            Assert.False(staging.AllAreCompleteFromSource);
            Assert.Empty(staging.GenerateFinalWaveforms());
            staged.Type = WaveformType.HBM;
            staged.DUT = DUTType.Resistor0Ohm;
            staged.CurrentProbe = CurrentProbeType.CT1;
            Assert.True(staging.AllAreReadyForImport);
            // Four notifications are expected across the opening and the three assignments above.
            Assert.Equal(4, readyChanges);
            Assert.Same(staged.ImportedWaveform, staging.GenerateFinalWaveforms().Single());
            staging.CloseAllStagingWaveformVMsCommand.Execute(null);
            Assert.Empty(staging.StagingWaveformVMs);
        }

        [Fact]
        public void StagedNegativePulseGetsTheVoltageFromItsNameWithTheSignOfItsLargestExcursion()
        {
            string path = Path.Combine(Path.GetTempPath(), "neg2000_staging.txt");
            // Sample 3 is +0.4 and sample 5 is -2, so the largest excursion is negative and the
            // 2000 read from the name becomes -2000.
            File.WriteAllText(path, string.Join("\n", Enumerable.Range(0, 12).Select(i => i + "e-10," + (i == 3 ? "0.4" : i == 5 ? "-2" : "0"))));
            var staging = new StagingManagerVM(new GARDENOR.WaveAppraise.Settings.Import(), new GARDENOR.WaveAppraise.Settings.ImportDefaults());

            staging.OpenWaveformsFromFiles(new[] { path });
            File.Delete(path);

            Assert.Equal(-2000, staging.StagingWaveformVMs.Single().Voltage);
        }
    }
}
