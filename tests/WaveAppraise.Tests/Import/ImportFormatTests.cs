/*
 * Tests opening waveforms through ImportExtensions.OpenWaveformsFromFiles for each supported file
 * format; the call returns a list of (waveform, flag) records. Each test writes its content into a
 * per-instance temporary folder through Open or, for archives, OpenZip, and Dispose removes that
 * folder. Formats with decimal numbers are read under en-US and de-DE through InCulture. Other
 * tests check that an archive written by the WaveX export reads back, and that malformed files and
 * archives yield a single record carrying an exception instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using GARDENOR.Math.DataTypes;
using GARDENOR.WaveAppraise.Export;
using GARDENOR.WaveAppraise.Import;
using GARDENOR.WaveAppraise.Model;
using Ionic.Zip;
using Xunit;

namespace WaveAppraise.Tests.Import
{
    public class ImportFormatTests : IDisposable
    {
        /// <summary>
        /// Summary for the Maestro archive tests; its Attenuation of 20.5 and its SerialNumber
        /// reach every imported pulse.
        /// </summary>
        private const string Summary = "<Summary><Date>2019-05-06T10:11:12</Date><SerialNumber>PP-123</SerialNumber><CurrentProbe>CT1</CurrentProbe><Attenuation>20.5</Attenuation><DUT>Short</DUT><PulseCount>2</PulseCount><Oscilloscope>XS-400</Oscilloscope><OscilloscopeSerialNumber>SC-9</OscilloscopeSerialNumber></Summary>";

        /// <summary>
        /// A GUID-named folder per test class instance, so tests never see each other's files.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ImportTests" + Guid.NewGuid())).FullName;

        /// <summary>
        /// The recursive delete removes every file a test wrote, archives included.
        /// </summary>
        public void Dispose() => Directory.Delete(folder, true);

        /// <summary>
        /// Rows are joined with newlines, with none after the last row.
        /// </summary>
        private static string Lines(int count, Func<int, string> line) => string.Join("\n", Enumerable.Range(0, count).Select(line));

        private List<Tuple<ImportedWaveform, bool>> Open(string name, string content)
        {
            // Null content writes nothing, so the import is asked for a file that doesn't exist.
            if (content != null)
            {
                File.WriteAllText(Path.Combine(folder, name), content);
            }
            return ImportExtensions.OpenWaveformsFromFiles(new[] { Path.Combine(folder, name) }).ToList();
        }

        private List<Tuple<ImportedWaveform, bool>> OpenZip(string name, params string[] entryNamesAndContents)
        {
            using (var zip = new ZipFile())
            {
                // Arguments alternate entry name and entry content.
                for (int i = 0; i < entryNamesAndContents.Length; i += 2)
                {
                    zip.AddEntry(entryNamesAndContents[i], entryNamesAndContents[i + 1]);
                }
                zip.Save(Path.Combine(folder, name));
            }
            return ImportExtensions.OpenWaveformsFromFiles(new[] { Path.Combine(folder, name) }).ToList();
        }

        /// <summary>
        /// Reads with the given culture as the current one.
        /// </summary>
        private static T InCulture<T>(string culture, Func<T> read)
        {
            var current = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as the decimal separator, so a reader that followed the current
            // culture would misread values such as 0.03 or 20.5.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                return read();
            }
            finally
            {
                // Restored in finally, so a failing read can't leave the changed culture to later
                // tests.
                Thread.CurrentThread.CurrentCulture = current;
            }
        }

        [Theory]
        [InlineData("en-US")]
        [InlineData("de-DE")]
        public void JalneTorCsvGivesANegativeCDMSmallTargetWaveformFromItsName(string culture)
        {
            // Only the file name gives the voltage, polarity, type and target; the last row has
            // three columns and does not become a point, leaving 20.
            var imported = InCulture(culture, () => Open("DUT1_pin3_500V_negative.csv", "Time,Value\n" + Lines(20, i => i + "e-10,0.0" + i) + "\n1,2,3")).Single();

            Assert.False(imported.Item2);
            Assert.Equal(-500, imported.Item1.Voltage);
            Assert.Equal(WaveformType.CDM, imported.Item1.Type);
            Assert.Equal(DUTType.SmallTarget, imported.Item1.DUT);
            Assert.Equal(CurrentProbeType.CDM, imported.Item1.CurrentProbe);
            Assert.Equal(AxisType.Voltage, imported.Item1.RawWaveform.Item2AxisType);
            Assert.Equal(20, imported.Item1.RawWaveform.DataPoints.Count());
            // Row 3 is "3e-10,0.03".
            Assert.Equal(new Tuple<double, double>(3e-10, 0.03), imported.Item1.RawWaveform.DataPoints.ElementAt(3));
        }

        [Theory]
        [InlineData("en-US")]
        [InlineData("de-DE")]
        public void MaestroVerificationZipGivesOneDescribedWaveformPerPulseCsv(string culture)
        {
            string pulse = Lines(15, i => i + "e-09," + i * 0.1);
            // Only the numbered pulse files become records; the Avg file and log.txt give none.
            var imported = InCulture(culture, () => OpenZip("maestro.zip", "summary.xml", Summary, "HBM_Short_2000.5_CT1_1.csv", pulse, "HBM_Short_2000.5_CT1_2.csv", pulse,
                "HBM_Short_2000.5_CT1_Avg.csv", pulse, "log.txt", "log"));

            // Records arrive in pulse order, 1 then 2, matching the files' _1 and _2 suffixes.
            Assert.Equal(new[] { 1, 2 }, imported.Select(t => t.Item1.PulseNumber));
            Assert.All(imported, t =>
            {
                Assert.True(t.Item2);
                Assert.Equal(WaveformType.HBM, t.Item1.Type);
                Assert.Equal(DUTType.Resistor0Ohm, t.Item1.DUT);
                // The voltage keeps its fraction, 2000.5, under both cultures.
                Assert.Equal(2000.5, t.Item1.Voltage);
                Assert.Equal(CurrentProbeType.CT1, t.Item1.CurrentProbe);
                Assert.Equal(20.5, t.Item1.Attenuation);
                Assert.Equal("PP-123", t.Item1.TesterSerialNumber);
                Assert.Equal(15, t.Item1.RawWaveform.DataPoints.Count());
            });
        }

        [Fact]
        public void DataPointsTextGivesABareWaveformOfItsLargestRunOfPoints()
        {
            // The note line cuts the lone 1,2 row off from the tab-separated rows, so only the run
            // of 12 becomes the waveform.
            var imported = Open("trace.txt", "header\n1,2\nnote\n" + Lines(12, i => i + "e-10\t0.5")).Single();

            Assert.False(imported.Item2);
            Assert.Equal(WaveformType.Unknown, imported.Item1.Type);
            Assert.Equal(12, imported.Item1.RawWaveform.DataPoints.Count());
        }

        [Fact]
        public void RigolCsvTimesSamplesFromStartAndIncrement()
        {
            var imported = Open("rigol.csv", "X,CH1,Start,Increment,\nSequence,Volt,-1.0e-06,2.0e-09\n" + Lines(12, i => i + "," + i * 0.25 + ",")).Single();

            Assert.False(imported.Item2);
            // Time is Start + index × Increment: row 3 is -1e-6 + 3 × 2e-9 = -9.94e-7, and its
            // value is 3 × 0.25 = 0.75.
            Assert.Equal(new Tuple<double, double>(-1e-6 + 3 * 2e-9, 0.75), imported.Item1.RawWaveform.DataPoints.ElementAt(3));
        }

        [Fact]
        public void RangeValuesTextSpreadsItsValuesOverTheRange()
        {
            var imported = Open("range.txt", "Name,Scope\nStart,0\nStop,2\n0.5\n1.5\n2.5\n").Single();

            // Three values spread from Start 0 to Stop 2 are (2 - 0) / (3 - 1) = 1 apart, at 0, 1
            // and 2.
            Assert.Equal(new[] { 0.0, 1, 2 }, imported.Item1.RawWaveform.DataPoints.Select(p => p.Item1));
            Assert.Equal(new[] { 0.5, 1.5, 2.5 }, imported.Item1.RawWaveform.DataPoints.Select(p => p.Item2));
        }

        [Fact]
        public void ScimitarXmlGivesDescribedWaveforms()
        {
            var imported = Open("scimitar.xml", "<Scimitar><Waveform><WaveformType>HBM</WaveformType><DUTType>Resistor500Ohm</DUTType><Voltage>-1000</Voltage>" +
                "<CurrentProbe>CT2</CurrentProbe><YAxisType>Voltage</YAxisType><DataPoints><DataPoint><X>0</X><Y>0.5</Y></DataPoint><DataPoint><X>1E-09</X><Y>1</Y></DataPoint></DataPoints></Waveform></Scimitar>").Single();

            Assert.True(imported.Item2);
            Assert.Equal(DUTType.Resistor500Ohm, imported.Item1.DUT);
            Assert.Equal(-1000, imported.Item1.Voltage);
            Assert.Equal(CurrentProbeType.CT2, imported.Item1.CurrentProbe);
            // The points keep the file's order, so the last is (1e-9, 1).
            Assert.Equal(new Tuple<double, double>(1e-9, 1), imported.Item1.RawWaveform.DataPoints.Last());
        }

        [Fact]
        public void WaveXZipWrittenByTheExportIsReadBackWithoutItsCombinedWaveform()
        {
            var collection = new ImportedWaveformCollection(WaveformType.HBM, DUTType.Resistor0Ohm);
            // Two pulses of 20 points each, y = 0.25 × i × n, with metadata to compare after the
            // round trip.
            collection.AddWaveforms(Enumerable.Range(1, 2).Select(n => new ImportedWaveform(new Waveform(Enumerable.Range(0, 20).Select(i => new Tuple<double, double>(i * 0.5, i * 0.25 * n)), AxisType.Voltage), "pulse" + n + ".csv")
            {
                Type = WaveformType.HBM, DUT = DUTType.Resistor0Ohm, Voltage = 2000, CurrentProbe = CurrentProbeType.CT1, PulseNumber = n,
                Date = new DateTime(2019, 5, 6, 10, 11, 12), OscilloscopeModel = "XS-400",
            }).ToList());
            string path = Path.Combine(folder, "export.zip");
            // The archive is written and then opened from the same path.
            WaveXMLExportScript.ExportWaveforms(new[] { collection }, path, true);

            var imported = ImportExtensions.OpenWaveformsFromFiles(new[] { path }).ToList();

            // Only the two individual waveforms come back, under their original file names; the
            // combined waveform is not imported.
            Assert.Equal(new[] { "pulse1.csv", "pulse2.csv" }, imported.Select(t => t.Item1.FullPathName));
            for (int n = 0; n < 2; n++)
            {
                var original = collection.WaveformSets.Single().IndividualWaveforms.ElementAt(n);
                var read = imported[n].Item1;
                Assert.True(imported[n].Item2);
                // Each record also keeps the path of the archive it was read from.
                Assert.Equal(path, read.ArchiveFullPathName);
                Assert.Equal((original.Type, original.DUT, original.Voltage, original.CurrentProbe, original.PulseNumber, original.Date, original.OscilloscopeModel),
                    (read.Type, read.DUT, read.Voltage, read.CurrentProbe, read.PulseNumber, read.Date, read.OscilloscopeModel));
                // Raw points survive export and import exactly, compared value by value.
                Assert.Equal(original.RawWaveform.DataPoints, read.RawWaveform.DataPoints);
                Assert.Equal(AxisType.Voltage, read.RawWaveform.Item2AxisType);
            }
        }

        [Theory]
        [InlineData("DUT1_500V_.csv", "Time,Value\n")]
        [InlineData("trace.txt", "0,1\n1,1\n2,1\n3,1\n4,1\n5,1\n6,1\n7,1\n8,1\n9,1")]
        [InlineData("rigol.csv", "X,CH1,Start,Increment,\nSequence,Volt,start,increment\n0,1,\n1,2,")]
        [InlineData("range.txt", "Comment,\nStart,0\n1\n2\n3")]
        [InlineData("scimitar.xml", "<Scimitar><Waveform>")]
        [InlineData("missing.txt", null)]
        public void MalformedFileGivesOneRecordWithAnException(string name, string content)
        {
            // Each case (header only, ten rows, non-numeric Start and Increment, no Stop,
            // truncated XML, a file never written) gives a single record whose Exception is set,
            // and the call doesn't throw.
            Assert.NotNull(Open(name, content).Single().Item1.Exception);
        }

        [Fact]
        public void MalformedArchiveGivesOneRecordWithAnException()
        {
            // Replacing SerialNumber> with Serial> renames both the tester and the oscilloscope
            // serial tags, and the summary is rejected with NotSupportedException.
            Assert.IsType<NotSupportedException>(OpenZip("maestro.zip", "summary.xml", Summary.Replace("SerialNumber>", "Serial>"), "HBM_Short_2000_CT1_1.csv", "0,0\n1,1").Single().Item1.Exception);
            // The data entry points at raw waveform 0, but the archive holds no waveforms entry,
            // so the lookup fails with KeyNotFoundException.
            Assert.IsType<KeyNotFoundException>(OpenZip("wavex.zip", "WaveAppraiseData.xml",
                "<WaveAppraiseData><IndividualWaveforms><Waveform><RawWaveformIndex>0</RawWaveformIndex></Waveform></IndividualWaveforms></WaveAppraiseData>").Single().Item1.Exception);
        }
    }
}
