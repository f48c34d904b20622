/*
 * Tests run each standard's calculation element and its extractors through one composed pipeline,
 * then drive a calculation manager's own element list end to end. Run seeds an ExpandoObject bag
 * with the calculation's inputs, binds each extractor's single input to the calculation's output
 * and reads every extractor's result back under its name. Pulse turns a sampled synthetic current
 * into the tuple waveform those elements take. The theory builds a manager without its constructor
 * and collects its elements by reflection into a CalculationManager. It executes them once against
 * a hand-filled input bag and checks the manager's own verdict and one measured value.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using GARDENOR.Framework.Calculation;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined;
using GARDENOR.WaveAppraise.Calculation;
using GARDENOR.WaveAppraise.Calculation.CDMJS002;
using GARDENOR.WaveAppraise.Calculation.HBM0OhmJS001;
using GARDENOR.WaveAppraise.Calculation.HBM500OhmJS001;
using GARDENOR.WaveAppraise.Import;
using GARDENOR.WaveAppraise.Model;
using WaveAppraise.Tests.Import;
using WaveAppraise.Tests.Verifier;
using Xunit;

namespace WaveAppraise.Tests.Calculation
{
    /// <summary>
    /// Each standard's calculation element and extractors composed into one pipeline, as the managers join them.
    /// </summary>
    public class CalculationElementTests
    {
        /// <summary>
        /// Seeds the calculation's inputs under their parameter names, binds every extractor to its output and
        /// returns the data bag with each extractor's result under the extractor's class name.
        /// </summary>
        private static IDictionary<string, object> Run(Element calculation, object[] inputs, params Element[] extractors)
        {
            // One bag carries the seeded inputs in and every bound output out; the composed
            // pipeline reads and writes it by binding name.
            var bag = new ExpandoObject();
            // Every extractor is bound to read this one name, so the calculation's output binding
            // must be set before the extractor loop copies it.
            calculation.Output.Binding = "Calculation";
            // Values are paired with the calculation's inputs by position, and Zip stops at the
            // shorter sequence: a missing value leaves that input unseeded and an extra value is
            // dropped.
            foreach (var (site, value) in calculation.Inputs.Zip(inputs, (site, value) => (site, value)))
            {
                site.Binding = site.Name;
                ((IDictionary<string, object>)bag)[site.Name] = value;
            }

            foreach (var extractor in extractors)
            {
                extractor.Output.Binding = extractor.Name;
                // Single throws if an extractor has no input or more than one, which ties each
                // extractor only to the calculation's result.
                extractor.Inputs.Single().Binding = calculation.Output.Binding;
            }

            // The calculation comes first and the extractors follow in the order given; the
            // composed function is applied to the bag, and the dictionary it returns holds the
            // results.
            return ElementPipeline.Compose(new[] { calculation }.Concat(extractors))(bag);
        }

        /// <summary>The synthetic pulse as the pipeline carries it: (time, current) tuples.</summary>
        private static Waveform Pulse(Func<double, double> current, double t0, double t1, double dt)
            => new Waveform(VerifierTests.Sampled(current, t0, t1, dt).DataPoints.Select(p => Tuple.Create(p.X, p.Y)));

        [Fact]
        public void HBM0Ohm_CalculationForwardsItsOptionsAndTheExtractorsReadTheStandard()
        {
            // The amplitude argument is the -1000.0 voltage given as the last input divided by
            // 1500, about -0.6667; samples run from -20 ns to 1000 ns, 0.2 ns apart.
            var waveform = Pulse(VerifierTests.Hbm(-1000 / 1500.0, 2e-9, 150e-9), -20e-9, 1000e-9, 0.2e-9);
            // The eight values must follow the order of the calculation's inputs, since Run binds
            // them by position.
            var results = Run(new HBM0OhmJS001Calculation(), new object[] { false, -2e-9, 40e-9, false, 10.0, 50.0, waveform, -1000.0 },
                new HBM0OhmJS001PeakCurrentValue(), new HBM0OhmJS001PeakCurrentDataPoint(), new HBM0OhmJS001AbsoluteIpsPolynomial(),
                new HBM0OhmJS001PeakCurrentIsPassing(), new HBM0OhmJS001RiseTimeIsPassing(), new HBM0OhmJS001DecayTimeIsPassing(),
                new HBM0OhmJS001TotalRingIsPassing(), new HBM0OhmJS001DecayTimeValue());

            var peak = (DataPoint)results["HBM0OhmJS001PeakCurrentDataPoint"];
            Assert.Equal(-0.6217, (double)results["HBM0OhmJS001PeakCurrentValue"], 4);
            // The absolute polynomial evaluated at the peak's time gives the magnitude of the
            // signed peak: 0.6217 against -0.6217.
            Assert.Equal(0.6217, ((FifthDegreePolynomial)results["HBM0OhmJS001AbsoluteIpsPolynomial"]).Evaluate(peak.X), 4);
            // The decay time comes back in seconds; times 1e9 it is 151.67 ns to two places.
            Assert.Equal(151.67, (double)results["HBM0OhmJS001DecayTimeValue"] * 1e9, 2);
            // Each key is the standard's prefix, the measure and IsPassing, e.g.
            // HBM0OhmJS001RiseTimeIsPassing.
            Assert.All(new[] { "PeakCurrent", "RiseTime", "DecayTime", "TotalRing" }, m => Assert.True((bool)results["HBM0OhmJS001" + m + "IsPassing"]));
        }

        [Fact]
        public void HBM500Ohm_CalculationJudgesThePulseAtItsVoltage()
        {
            var waveform = Pulse(VerifierTests.Hbm(0.5, 1.5e-9, 150e-9), -20e-9, 600e-9, 0.2e-9);
            var results = Run(new HBM500OhmJS001Calculation(), new object[] { waveform, 1000.0 },
                new HBM500OhmJS001PeakCurrentValue(), new HBM500OhmJS001PeakCurrentIsPassing(), new HBM500OhmJS001RiseTimeIsPassing());

            // The reported peak is compared with exact equality to the largest sample, so it must
            // be that sample itself.
            Assert.Equal(waveform.DataPoints.Max(p => p.Item2), (double)results["HBM500OhmJS001PeakCurrentValue"]);
            Assert.True((bool)results["HBM500OhmJS001PeakCurrentIsPassing"]);
            Assert.False((bool)results["HBM500OhmJS001RiseTimeIsPassing"]);
        }

        [Fact]
        public void CDM_CalculationTakesTheModuleAndOscilloscopeClassInOrder()
        {
            // A damped sine that is zero before t = 0: its first lobe, 0 to 1.5 ns, is negative
            // and its second, 1.5 to 3 ns, positive; samples are 0.01 ns apart from -1 ns to 5 ns.
            var waveform = Pulse(t => t < 0 ? 0 : -18.2 * System.Math.Exp(-t / 1e-9) * System.Math.Sin(System.Math.PI * t / 1.5e-9), -1e-9, 5e-9, 0.01e-9);
            var results = Run(new CDMJS002Calculation(), new object[] { waveform, -500.0, true, false },
                new CDMJS002PeakCurrentIsPassing(), new CDMJS002RiseTimeIsPassing(), new CDMJS002FullWidthHalfMaxIsPassing(),
                new CDMJS002UndershootIsPassing(), new CDMJS002UndershootValue(), new CDMJS002FullWidthHalfMaxStartDataPoint());

            Assert.All(new[] { "PeakCurrent", "RiseTime", "FullWidthHalfMax", "Undershoot" }, m => Assert.True((bool)results["CDMJS002" + m + "IsPassing"]));
            // The undershoot is the positive second lobe, opposite in sign to the negative main
            // peak.
            Assert.True((double)results["CDMJS002UndershootValue"] > 0);
            // The half-maximum start point lies on the negative first lobe, so its current is
            // below zero.
            Assert.True(((DataPoint)results["CDMJS002FullWidthHalfMaxStartDataPoint"]).Y < 0);
        }

        /// <summary>
        /// A manager's own pipeline in a Framework CalculationManager, fed the first pulse of the program's sample data.
        /// The manager's constructor and GenerateImportedWaveformInitialInputs need WPF, so the manager is made without
        /// its constructor and the inputs its pipeline reads are written here under that method's keys, with the
        /// default settings.
        /// </summary>
        [Theory]
        [InlineData("SampleDataHBM0", typeof(HBM0OhmJS001CalculationManager), "Ips Value Output", 0.6711, new object[] { "Peak Current Derivation Offset Time", 40e-9,
            "Compensate For Noise", true, "Compensate For Noise Cutoff Time", -2e-9, "Find Double Peak", false, "Double Peak Percent Increase", 10.0, "Double Peak Lower Percent Cutoff", 50.0 })]
        [InlineData("SampleDataHBM500", typeof(HBM500OhmJS001CalculationManager), "Ips Value Output", 0.4848, new object[0])]
        [InlineData("SampleDataCDMSmall", typeof(CDMJS002CalculationManager), "Peak Current Value Output", 2.8685, new object[] { "Oscilloscope High-Bandwidth Megahertz Threshold", 6000.0 })]
        public void ManagersOwnPipelineAppraisesASamplePulse(string sampleData, Type managerType, string measured, double value, object[] settings)
        {
            // Item1 of the first imported record is the waveform; the file's other pulses are not
            // used.
            var waveform = ImportExtensions.OpenWaveformsFromFiles(new[] { SampleDataTests.SampleDataFile(sampleData) }).First().Item1;
            var raw = new ExpandoObject();
            var inputs = (IDictionary<string, object>)raw;
            foreach (var input in new Dictionary<string, object>
            {
                ["Raw Waveform"] = waveform.RawWaveform, ["Signed Voltage"] = waveform.Voltage, ["Additional Attenuation"] = waveform.Attenuation,
                ["Current Probe Type"] = waveform.CurrentProbe.ToString(), ["Zero Offset Cutoff Time"] = 0.0,
                ["Oscilloscope Bandwidth Megahertz"] = waveform.OscilloscopeBandwidthMegahertz, ["Is Large Target"] = waveform.DUT == DUTType.LargeTarget,
            })
            {
                inputs.Add(input);
            }

            // Settings alternate key and value; the indexer lets a setting add a key or replace
            // one written above, and an odd-length array would throw on the missing value.
            for (int i = 0; i < settings.Length; i += 2)
            {
                inputs[(string)settings[i]] = settings[i + 1];
            }

            // GetUninitializedObject runs no constructor, so every field keeps its default value.
            var manager = (WaveAppraiseCalculationManager)FormatterServices.GetUninitializedObject(managerType);
            var pipeline = new CalculationManager();
            // GeneratePipelineElements is a non-public instance method looked up on the base
            // class, so one lookup serves all three manager types.
            foreach (Element element in (IEnumerable<Element>)typeof(WaveAppraiseCalculationManager).GetMethod("GeneratePipelineElements", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, null))
            {
                pipeline.AddElement(element);
            }

            var cache = new ExpandoObject();
            // Event number 0 and result collection 0; the cache keys carry the event's [0] suffix,
            // as Abs Output[2] does for event 2 in the manager tests.
            pipeline.ExecutePipelineUsingRawDataThenCache(raw, cache, 0, 0);
            // Removing [0] restores the plain output names that IsPassing and the measured key
            // look up.
            var outputs = cache.ToDictionary(kvp => kvp.Key.Replace("[0]", string.Empty), kvp => kvp.Value);

            // The expected verdict is a pass with an empty message.
            Assert.Equal(Tuple.Create(true, string.Empty), manager.IsPassing(outputs));
            Assert.Equal(value, (double)outputs[measured], 4);
        }
    }
}
