/*
 * Tests exporting computed waveform collections to a zip archive and reading the archive's XML
 * back. Results builds one waveform's published outputs, and Computed puts them on a two-pulse
 * collection's individual and combined waveforms. The test exports three such collections plus an
 * empty one over an existing file. Both zip entries are parsed with Read and checked for
 * collection order, measurement names, pass flags, number formatting and waveform indexing, and a
 * second export into an absent folder must throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using GARDENOR.Math.DataTypes;
using GARDENOR.WaveAppraise.Export;
using GARDENOR.WaveAppraise.Model;
using Ionic.Zip;
using Xunit;
using static WaveAppraise.Tests.Model.ImportedWaveformCollectionTests;

namespace WaveAppraise.Tests.Export
{
    public class WaveXMLExportScriptTests
    {
        /// <summary>
        /// The results of one waveform as the calculation managers publish them (each key plus " Output").
        /// </summary>
        private static Dictionary<string, object> Results(string standard, bool pass, params object[] keysAndValues)
        {
            // Every waveform gets these base entries whatever its standard; the current waveform's
            // first point, (1e-9, -0.25), is what the waveforms entry's first data point shows.
            var results = new Dictionary<string, object>
            {
                ["Standard Output"] = standard,
                ["Current Through DUT Output"] = new Waveform(new[] { Tuple.Create(1e-9, -0.25), Tuple.Create(2e-9, 0.5) }, AxisType.Current),
                ["DataPoint Count Output"] = 2,
                ["Sampling Frequency Output"] = 1e9,
                ["Current Through DUT Signed Max Value Output"] = 1.5,
            };
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                var key = (string)keysAndValues[i] + " Output";
                // A key containing " Pass " ignores its listed value: with pass false only Rise
                // Time Pass Output is false and the others are true, e.g. Ips Pass Output stays
                // true either way.
                results[key] = key.Contains(" Pass ") ? (object)(pass || key != "Rise Time Pass Output") : keysAndValues[i + 1];
            }

            return results;
        }

        /// <summary>
        /// Keys and values alternate; the 0 after each Pass key is overwritten by Results.
        /// </summary>
        private static readonly object[] HBM0Results = { "Ips Value", 0.66, "Ips Min Allowed Signed", 0.6, "Ips Max Allowed Signed", 0.73, "Ips Pass", 0, "Rise Time Value", 4e-9, "Rise Time Min", 2e-9, "Rise Time Max", 1e-8, "Rise Time Pass", 0, "Decay Time Value", 1.5e-7, "Decay Time Min Allowed", 1.3e-7, "Decay Time Max Allowed", 1.7e-7, "Decay Time Pass", 0, "Total Ring Percent Value", 0.05, "Total Ring Percent Max Allowed", 0.15, "Total Ring Percent Pass", 0 };
        private static readonly object[] HBM500Results = { "Ips Min Signed", 0.375, "Ips Max Signed", 0.55, "Ips Pass", 0, "Rise Time Value", 7e-9, "Rise Time Min", 5e-9, "Rise Time Max", 2.5e-8, "Rise Time Pass", 0 };
        private static readonly object[] CDMResults = { "Peak Current Min Signed", 4.0, "Peak Current Max Signed", 6.0, "Peak Current Pass", 0, "Rise Time Value", 2e-10, "Rise Time Max", 3e-10, "Rise Time Pass", 0, "Full Width Half Max Time", 5e-10, "Full Width Half Max Min", 4e-10, "Full Width Half Max Max", 6e-10, "Full Width Half Max Pass", 0, "Undershoot Max Zero Signed Value", -2.0, "Undershoot Max Signed Value", -3.5, "Undershoot Pass", 0, "Capacitance", 5e-12, "Total Charge", 2e-9 };

        private static ImportedWaveformCollection Computed(WaveformType type, DUTType dut, string standard, object[] results, bool pass)
        {
            var collection = new ImportedWaveformCollection(type, dut);
            // The two pulses form one set holding two individual waveforms and a combined one.
            collection.AddWaveforms(new[] { Pulse(type, dut, 500), Pulse(type, dut, 500) });
            var set = collection.WaveformSets.Single();
            // Each of the three waveforms gets its own dictionary, since Results builds a new one
            // per call.
            foreach (var waveform in set.IndividualWaveforms.Concat(new[] { set.CombinedWaveform }))
            {
                waveform.PipelineOutputCache = Results(standard, pass, results);
            }

            return collection;
        }

        [Fact]
        public void ExportWritesTheComputedSetsMeasurementsAndWaveforms()
        {
            var path = Path.Combine(Path.GetTempPath(), "WaveXTest-" + Guid.NewGuid().ToString("N") + ".zip");
            // The file already exists, so the export must write over it.
            File.WriteAllText(path, "an older export");
            try
            {
                // The empty LargeTarget collection has no waveforms and is left out, so the data
                // entry lists three collections.
                WaveXMLExportScript.ExportWaveforms(new[]
                {
                    Computed(WaveformType.HBM, DUTType.Resistor0Ohm, "HBM 0-Ohm JS-001", HBM0Results, true),
                    Computed(WaveformType.HBM, DUTType.Resistor500Ohm, "HBM 500-Ohm JS-001", HBM500Results, true),
                    Computed(WaveformType.CDM, DUTType.SmallTarget, "CDM JS-002", CDMResults, false),
                    new ImportedWaveformCollection(WaveformType.CDM, DUTType.LargeTarget),
                }, path, true);

                XElement data, waveforms;
                using (var zip = ZipFile.Read(path))
                {
                    // Entry names are sorted before comparing, so the check doesn't depend on
                    // archive order.
                    Assert.Equal(new[] { "WaveAppraiseData.xml", "Waveforms_00000xxx.xml" }, zip.EntryFileNames.OrderBy(n => n));
                    data = Read(zip["WaveAppraiseData.xml"]);
                    waveforms = Read(zip["Waveforms_00000xxx.xml"]);
                }

                var collections = data.Element("WaveformCollections").Elements("WaveformCollection").ToList();
                Assert.Equal(new[] { "Resistor0Ohm", "Resistor500Ohm", "SmallTarget" }, collections.Select(c => c.Element("DUTType").Value));

                // Takes the first Measurement with the key anywhere under collection c and parses
                // its value with XmlConvert, which ignores the current culture.
                Func<int, string, double> measured = (c, key) => XmlConvert.ToDouble(collections[c].Descendants("Measurement").First(m => m.Element("Key").Value == key).Element("Value").Value);
                // Published keys are renamed on export: Ips Value becomes Peak Current (Ips) and
                // Rise Time Value becomes Rise Time (Tr).
                Assert.Equal(0.66, measured(0, "Peak Current (Ips)"));
                Assert.Equal(7e-9, measured(1, "Rise Time (Tr)"));
                Assert.Equal(2e-10, measured(2, "Rise Time (Tr)"));
                // Undershoot (Ip2) takes Undershoot Max Zero Signed Value, -2.0, not Undershoot
                // Max Signed Value, -3.5.
                Assert.Equal(-2.0, measured(2, "Undershoot (Ip2)"));

                var cdmCombined = collections[2].Descendants("CombinedWaveform").Single().Element("Waveform");
                // The CDM collection was built with pass false, so its Rise Time Pass Output is
                // false and the combined waveform fails.
                Assert.Equal("false", cdmCombined.Element("Pass").Value);
                // Limits and capacitance are written in exponent form, 4E-10 and 5E-12.
                Assert.Equal("4E-10", cdmCombined.Descendants("Measurement").Single(m => m.Element("Key").Value == "Full Width at Half Max (FWHM)").Element("Minimum").Value);
                Assert.Equal("5E-12", cdmCombined.Element("Capacitance").Value);
                Assert.Equal("true", collections[0].Descendants("Waveform").First().Element("Pass").Value);
                // MaxCurrent is the Current Through DUT Signed Max Value Output, 1.5.
                Assert.Equal("1.5", collections[0].Descendants("Waveform").First().Element("MaxCurrent").Value);

                var first = collections[0].Descendants("CombinedWaveform").Single().Element("Waveform");
                // The combined waveform's processed curve is written first, at index 0, and its
                // raw curve next, at 1.
                Assert.Equal("0", first.Element("ProcessedWaveformIndex").Value);
                Assert.Equal("1", first.Element("RawWaveformIndex").Value);
                // Three collections of three waveforms each (two individual and the combined),
                // each written processed and raw: 3 × 3 × 2 = 18.
                Assert.Equal(18, waveforms.Elements("Waveform").Count());
                var processed = waveforms.Elements("Waveform").First();
                Assert.Equal("00000000", processed.Attribute("Index").Value);
                Assert.Equal("Current", processed.Element("YAxisType").Value);
                // The point (1e-9, -0.25) is written in plain decimal form, not in exponent form.
                Assert.Equal(new[] { "0.000000001", "-0.25" }, processed.Descendants("DataPoint").First().Elements().Select(e => e.Value));

                // A failure to write the archive reaches the caller.
                Assert.ThrowsAny<IOException>(() => WaveXMLExportScript.ExportWaveforms(new[] { Computed(WaveformType.CDM, DUTType.SmallTarget, "CDM JS-002", CDMResults, true) }, Path.Combine(path + "-missing", "export.zip"), true));
            }
            finally
            {
                // Runs even when an assertion fails, so no archive is left in the temp folder.
                File.Delete(path);
            }
        }

        private static XElement Read(ZipEntry entry)
        {
            using (var stream = new MemoryStream())
            {
                entry.Extract(stream);
                // Extract leaves the stream at its end; without the rewind XDocument.Load would
                // read nothing.
                stream.Position = 0;
                return XDocument.Load(stream).Root;
            }
        }
    }
}
