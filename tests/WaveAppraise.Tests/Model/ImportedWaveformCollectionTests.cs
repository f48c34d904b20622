/*
 * Checks how imported waveforms are grouped. A collection fixed to one waveform type and target
 * keeps one set per signed voltage and leaves out everything else. A set averages its pulses into
 * a combined waveform. Pulse builds a 20-sample current ramp with a chosen type, target, voltage,
 * amplitude, probe and tester, so the averages can be worked out by hand.
 */
using System;
using System.IO;
using System.Linq;
using GARDENOR.Math.DataTypes;
using GARDENOR.WaveAppraise.Model;
using Xunit;

namespace WaveAppraise.Tests.Model
{
    public class ImportedWaveformCollectionTests
    {
        internal static ImportedWaveform Pulse(WaveformType type, DUTType dut, double voltage, double amplitude = 1.0, CurrentProbeType probe = CurrentProbeType.CT1, string tester = "T1")
        {
            // Sample i sits at i ns with value amplitude·i, so the last sample is at 19 ns with
            // value 19·amplitude.
            var points = Enumerable.Range(0, 20).Select(i => Tuple.Create(i * 1e-9, amplitude * i));
            return new ImportedWaveform(new Waveform(points, AxisType.Current), "pulse.csv")
            {
                Type = type, DUT = dut, Voltage = voltage, CurrentProbe = probe, TesterModel = tester, Operator = "Bob"
            };
        }

        [Fact]
        public void AddWaveformsMakesOneSetPerVoltageOfTheCollectionsTypeAndTarget()
        {
            var collection = new ImportedWaveformCollection(WaveformType.HBM, DUTType.Resistor0Ohm);
            var first = Pulse(WaveformType.HBM, DUTType.Resistor0Ohm, 1000);
            // Of these seven, the 500 Ω target, the CDM pulse and the one built from an exception,
            // which has no waveform, are expected to be left out.
            collection.AddWaveforms(new[]
            {
                first,
                Pulse(WaveformType.HBM, DUTType.Resistor0Ohm, 1000),
                Pulse(WaveformType.HBM, DUTType.Resistor0Ohm, -1000),
                Pulse(WaveformType.HBM, DUTType.Resistor0Ohm, 2000),
                Pulse(WaveformType.HBM, DUTType.Resistor500Ohm, 1000),
                Pulse(WaveformType.CDM, DUTType.Resistor0Ohm, 1000),
                new ImportedWaveform(new InvalidDataException(), "bad.csv") { Type = WaveformType.HBM, DUT = DUTType.Resistor0Ohm, Voltage = 1000 },
            });
            // The same instance "first" is offered again and is expected not to be added twice,
            // while the new 2000 V pulse joins its set.
            collection.AddWaveforms(new[] { first, Pulse(WaveformType.HBM, DUTType.Resistor0Ohm, 2000) });

            // Sets keep first-seen order, and the sign is kept, so +1000 and -1000 are separate
            // sets.
            Assert.Equal(new[] { 1000.0, -1000.0, 2000.0 }, collection.WaveformSets.Select(s => s.Voltage));
            // 1000 V holds "first" and its twin, -1000 V holds one pulse, and 2000 V holds one
            // from each call.
            Assert.Equal(new[] { 2, 1, 2 }, collection.WaveformSets.Select(s => s.IndividualWaveforms.Count()));

            // An unparsed voltage (0) cannot form a set: that waveform is skipped, the others are added.
            collection.AddWaveforms(new[] { Pulse(WaveformType.HBM, DUTType.Resistor0Ohm, 0), Pulse(WaveformType.HBM, DUTType.Resistor0Ohm, 3000) });
            Assert.Equal(new[] { 1000.0, -1000.0, 2000.0, 3000.0 }, collection.WaveformSets.Select(s => s.Voltage));
        }

        [Fact]
        public void CombinedWaveformAveragesTheSetOnTheMostCommonProbe()
        {
            var set = new ImportedWaveformSet(WaveformType.HBM, DUTType.Resistor0Ohm, 1000);
            set.AddWaveforms(new[]
            {
                Pulse(WaveformType.HBM, DUTType.Resistor0Ohm, 1000, 1.0),
                Pulse(WaveformType.HBM, DUTType.Resistor0Ohm, 1000, 3.0),
                // CT-2 reads a fifth of CT-1, so this one counts as 2.0 after rescaling.
                Pulse(WaveformType.HBM, DUTType.Resistor0Ohm, 1000, 0.4, CurrentProbeType.CT2, "T2"),
            });

            // Two CT1 pulses against one CT2 make CT1 the most common probe; the amplitudes
            // average to (1 + 3 + 2)/3 = 2, so the last sample is 2·19.
            var combined = set.CombinedWaveform;

            Assert.Equal("Average of 3 Waveforms", combined.FullPathName);
            Assert.Equal(3, combined.PulseCount);
            Assert.Equal(CurrentProbeType.CT1, combined.CurrentProbe);
            // Every pulse has the same operator, so it carries over; the tester models differ, so
            // the combined value is empty.
            Assert.Equal("Bob", combined.Operator);
            Assert.Equal(string.Empty, combined.TesterModel);
            Assert.Equal(20, combined.RawWaveform.DataPoints.Count());
            var last = combined.RawWaveform.DataPoints.Last();
            Assert.Equal(19e-9, last.Item1, 15);
            Assert.Equal(2.0 * 19, last.Item2, 9);
        }
    }
}
