/*
 * Runs waveform elements on small synthetic waveforms whose results can be worked out by hand.
 * Most go through the same bag-and-binding pipeline as the other pipeline tests; a few go through
 * the static helpers the elements expose. Expected values follow from the sample spacing passed to
 * Wave, so changing a range or a step changes the numbers in the assertions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined.Elements.Arithmetic;
using GARDENOR.Math.Pipelined.Elements.Waveform;
using Xunit;
using static WaveAppraise.Tests.Math.PipelineTestHelpers;

namespace WaveAppraise.Tests.Math
{
    public class WaveformElementTests
    {
        // A trapezoid rising from 10 % to 90 % between t = 10 and t = 18 with a 0.5 baseline.
        private static double Pulse(double t) => 0.5 + (t < 8 ? 0 : t < 20 ? (t - 8) * 10 : 120);

        /// <summary>
        /// With a cutoff of 5, every sample before it sits at 0.5, so 0.5 is removed: the first
        /// sample becomes 0 and the flat top of 120.5 becomes 120.
        /// </summary>
        [Fact]
        public void MoveVerticalOffsetToZeroSubtractsTheBaselineBeforeTheCutoff()
        {
            var result = Run(new Dictionary<string, object> { ["Raw"] = Wave(Pulse, 0, 30, 1), ["Cutoff"] = 5.0 },
                new MoveVerticalOffsetToZero().Bind("Zeroed", "Raw", "Cutoff"));

            var zeroed = (Waveform)result["Zeroed"];
            Assert.Equal(0.0, zeroed.DataPoints.First().Item2, 9);
            Assert.Equal(120.0, zeroed.DataPoints.Last().Item2, 9);
        }

        [Theory]
        [InlineData(true, 1.0)]
        [InlineData(false, -1.0)]
        public void MoveRisingEdgeToZeroPutsTheFivePercentCrossingAtTimeZero(bool positive, double sign)
        {
            // A ramp from t = 10 to 20 reaching ±100, sampled every 0.5. The 5 % level of 5 is
            // crossed at t = 10.5, so shifting by that amount puts the first sample at -10.5. The
            // flag gives the edge's polarity, and the plateau keeps its value.
            var wave = Wave(t => sign * (t < 10 ? 0 : t < 20 ? (t - 10) * 10 : 100), 0, 40, 0.5);
            var result = Run(new Dictionary<string, object> { ["Raw"] = wave, ["Positive"] = positive },
                new MoveRisingEdgeToZero().Bind("Moved", "Raw", "Positive"));

            var moved = (Waveform)result["Moved"];
            Assert.Equal(-10.5, moved.DataPoints.First().Item1, 9);
            Assert.Equal(sign * 100, moved.DataPoints.Last().Item2, 9);
        }

        [Fact]
        public void TrimIntegralThresholdAndMaximumMeasureTheSameWindow()
        {
            // y = t sampled every 0.5 over 0..10, then cut down to 2..4 before measuring.
            var result = Run(new Dictionary<string, object> { ["Raw"] = Wave(t => t, 0, 10, 0.5), ["Start"] = 2.0, ["End"] = 4.0, ["Level"] = 3.25 },
                new TrimStart().Bind("From 2", "Raw", "Start"),
                new TrimEnd().Bind("Window", "From 2", "End"),
                new Integral().Bind("Area", "Window"),
                new FirstDataPointAtYThreshold().Bind("Crossing", "Window", "Level"),
                new Maximum().Bind("Peak", "Window"),
                new SamplingFrequency().Bind("Rate", "Window"));

            // Both trims keep their boundary samples.
            Assert.Equal(new[] { 2.0, 2.5, 3.0, 3.5, 4.0 }, ((Waveform)result["Window"]).DataPoints.Select(p => p.Item1));
            // The expected 7.5 equals the sum of the five sample values, 15, times the 0.5
            // spacing.
            Assert.Equal(15.0 / 2.0, (double)result["Area"], 9);
            // 3.25 lies between the samples at 3.0 and 3.5 and is matched exactly, so the crossing
            // is interpolated between samples.
            Assert.Equal(3.25, ((DataPoint)result["Crossing"]).X, 9);
            Assert.Equal(4.0, ((DataPoint)result["Peak"]).Y);
            // A 0.5 spacing gives a rate of 2 per unit of time.
            Assert.Equal(2.0, (double)result["Rate"]);
        }

        [Theory]
        [InlineData("CT1", 0.2)]
        [InlineData("ct2", 1.0)]
        [InlineData("OscilloscopeTerminated", 0.02)]
        public void CurrentProbeScalesToCurrent(string probe, double factor)
        {
            // A flat 10 scaled by each probe's factor; "ct2" in lower case is accepted, and the
            // axis becomes current.
            var current = CurrentProbe.CurrentProbeStatic(Wave(t => 10, 0, 1, 1), probe);
            Assert.Equal(AxisType.Current, current.Item2AxisType);
            Assert.All(current.DataPoints, p => Assert.Equal(10 * factor, p.Item2, 9));
        }

        [Fact]
        public void CurrentProbeRefusesAnUnknownProbeAndStopsThePipeline()
        {
            // The element's InvalidOperationException arrives wrapped in a
            // TargetInvocationException, as a reflective call raises it, and the whole run stops.
            var error = Assert.Throws<TargetInvocationException>(() => Run(
                new Dictionary<string, object> { ["Raw"] = Wave(t => 1, 0, 1, 1), ["Probe"] = "CT99" },
                new CurrentProbe().Bind("Current", "Raw", "Probe")));
            Assert.IsType<InvalidOperationException>(error.InnerException);
        }

        [Fact]
        public void SamplingFrequencyIsZeroForFewerThanTwoPoints()
        {
            // A single sample gives 0, while 0..1e-9 at 2e-10 gives samples 2e-10 apart, so 5e9
            // per second.
            Assert.Equal(0, SamplingFrequency.SamplingFrequencyStatic(Wave(t => 1, 0, 0, 1)));
            Assert.Equal(5e9, SamplingFrequency.SamplingFrequencyStatic(Wave(t => 1, 0, 1e-9, 2e-10)));
        }

        [Fact]
        public void LeastSquaresFitAndPolynomialEvaluationAgree()
        {
            // The points lie on y = 1 + 2x, so the fit evaluated at 10 gives 21; the polynomial
            // check shows the first coefficient is the constant term.
            var points = new[] { Tuple.Create(0.0, 1.0), Tuple.Create(1.0, 3.0), Tuple.Create(2.0, 5.0) };
            var result = Run(new Dictionary<string, object> { ["Line"] = new Waveform(points), ["X"] = 10.0 },
                new LeastSquaresFit().Bind("Fit", "Line"),
                new EvaluateFifthDegreePolynomial().Bind("Y", "X", "Fit"));

            Assert.Equal(21.0, (double)result["Y"], 9);
            Assert.Equal(1 + 2 * 2 + 3 * 4 + 4 * 8 + 5 * 16 + 6 * 32, new FifthDegreePolynomial(1, 2, 3, 4, 5, 6).Evaluate(2));
        }

        [Fact]
        public void DecibelsConvertToVoltageRatiosAndBack()
        {
            // 20 dB is a voltage ratio of 10^(20/20) = 10, and 0.5 is 20·log10(0.5) ≈ -6.0206 dB;
            // converting back recovers 0.5.
            var result = Run(new Dictionary<string, object> { ["dB"] = 20.0 }, new DecibelToVoltageRatio().Bind("Ratio", "dB"));
            Assert.Equal(10.0, (double)result["Ratio"], 9);
            Assert.Equal(-6.0206, VoltageRatio.ConvertToDecibels(new VoltageRatio(0.5)).Value, 4);
            Assert.Equal(0.5, Decibel.ConvertToVoltageRatio(VoltageRatio.ConvertToDecibels(new VoltageRatio(0.5))).Value, 9);
        }

        [Fact]
        public void FallTimeRunsFromTheStartCrossingToTheEndCrossing()
        {
            // Falls from 0 to -10 between t = 10 and t = 20, then stays flat until a minimum at t = 40.
            var wave = Wave(t => t < 10 ? 0 : t < 20 ? -(t - 10) : t < 40 ? -10 : t == 40 ? -10.001 : -10, 0, 50, 1);
            var result = Run(new Dictionary<string, object> { ["W"] = wave, ["Start"] = 10.0, ["End"] = 90.0 },
                new FallTime().Bind("Fall", "W", "Start", "End"));
            Assert.Equal(9.0, (double)result["Fall"], 9);
        }

        [Fact]
        public void DecayHBMSearchesAfterThePeak()
        {
            // 100·e^(-(t-10)/50) peaks at t = 10 and falls to 100/e at t = 60, so the expected
            // decay is 50, matched to one decimal place.
            var wave = Wave(t => t < 10 ? 0 : 100 * System.Math.Exp(-(t - 10) / 50), 0, 400, 1);
            var result = Run(new Dictionary<string, object> { ["W"] = wave, ["Ip"] = 100.0, ["Tmax"] = 10.0 },
                new DecayHBM().Bind("Decay", "W", "Ip", "Tmax"));
            Assert.Equal(50.0, (double)result["Decay"], 1);
        }

        [Fact]
        public void RiseTimeAndDecayHBMAreZeroWhenTheirCrossingIsNotInTheRecord()
        {
            // Rises to 50 of an ips of 100, and stays above 1/e of it to the end of the record.
            var wave = Wave(t => t < 10 ? 0 : 50, 0, 100, 1);
            // Both elements are expected to return 0, rather than NaN or an exception, when their
            // crossing is absent.
            var result = Run(new Dictionary<string, object> { ["W"] = wave, ["Ip"] = 100.0, ["Tmax"] = 10.0 },
                new RiseTime().Bind("Rise", "W", "Ip"),
                new DecayHBM().Bind("Decay", "W", "Ip", "Tmax"));
            Assert.Equal(0.0, (double)result["Rise"]);
            Assert.Equal(0.0, (double)result["Decay"]);
        }

        [Fact]
        public void AverageAroundTimeUsesASymmetricWindow()
        {
            // On the line y = t, any window symmetric about t = 10 averages to 10, so this checks
            // the symmetry, not the width.
            var result = Run(new Dictionary<string, object> { ["W"] = Wave(t => t, 0, 20, 1), ["T"] = 10.0, ["N"] = 2 },
                new AverageAroundTime().Bind("Mean", "W", "T", "N"));
            Assert.Equal(10.0, (double)result["Mean"], 9);
        }
    }
}
