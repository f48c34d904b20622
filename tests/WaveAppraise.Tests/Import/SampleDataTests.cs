using GARDENOR.WaveAppraise.Import;
using GARDENOR.WaveAppraise.Model;
using System.IO;
using System.Linq;
using System.Resources;
using Xunit;

namespace WaveAppraise.Tests.Import
{
    public class SampleDataTests
    {
        /// <summary>
        /// The sample data that the Welcome page and the registration dialog offer is imported like an own archive: it
        /// must be complete from its source (so the import finishes by itself) and fill its collection with a set per
        /// voltage of two pulses each.
        /// </summary>
        [Theory]
        [InlineData("SampleDataCDMSmall", WaveformType.CDM, DUTType.SmallTarget, new[] { 250.0, 500.0, -500.0 })]
        public void SampleDataImportsIntoTheCollectionOfItsKind(string resourceName, WaveformType waveformType, DUTType dutType, double[] voltages)
        {
            var imported = ImportExtensions.OpenWaveformsFromFiles(new[] { SampleDataFile(resourceName) }).ToList();
            var collection = new ImportedWaveformCollection(waveformType, dutType);
            collection.AddWaveforms(imported.Select(t => t.Item1));

            Assert.All(imported, t => Assert.True(t.Item2));
            Assert.Equal(voltages.OrderBy(v => v), collection.WaveformSets.Select(s => s.Voltage).OrderBy(v => v));
            Assert.All(collection.WaveformSets, s => Assert.Equal(new[] { 1, 2 }, s.IndividualWaveforms.Select(w => w.PulseNumber).OrderBy(n => n)));
        }

        /// <summary>
        /// Writes the archive that the program embeds under the given name to a file, as MainVM does before importing it.
        /// </summary>
        internal static string SampleDataFile(string resourceName)
        {
            var resources = new ResourceManager("GARDENOR.WaveAppraise.Properties.Resources", typeof(ImportExtensions).Assembly);
            string path = Path.Combine(Path.GetTempPath(), resourceName + ".zip");
            File.WriteAllBytes(path, (byte[])resources.GetObject(resourceName));
            return path;
        }
    }
}
