/*
 * Feeds synthetic ESD current pulses into three pulse standards, HBM with a 0 Ω and with a 500 Ω
 * target and CDM, and checks their measurements, limits and pass flags. Sampled turns a function
 * of time into a waveform on an even grid. Hbm builds a double-exponential pulse with optional
 * decaying ringing, so each expected value traces back to a chosen amplitude, rise, decay or
 * noise. The last test checks that empty, too short or NaN-holding records give NaN measurements
 * and failing flags, while the limits are still computed from the voltage.
 */
using System;
using System.Linq;
using ESDWaveformVerifier;
using ESDWaveformVerifier.CDMJS002;
using ESDWaveformVerifier.DataTypes;
using ESDWaveformVerifier.HBM0OhmJS001;
using ESDWaveformVerifier.HBM500OhmJS001;
using Xunit;

namespace WaveAppraise.Tests.Verifier
{
    public class VerifierTests
    {
        /// <summary>current(t) sampled every dt seconds from t0 to t1.</summary>
        internal static Waveform Sampled(Func<double, double> current, double t0, double t1, double dt)
        {
            // Rounding the step count keeps the last sample despite floating-point error: -20e-9
            // to 1000e-9 at 0.2e-9 is 5100 steps, so 5101 samples.
            int count = (int)System.Math.Round((t1 - t0) / dt) + 1;
            return new Waveform(Enumerable.Range(0, count).Select(i => t0 + i * dt).Select(t => new DataPoint(t, current(t))));
        }

        /// <summary>HBM pulse amplitude·(e^(-t/decay) - e^(-t/rise)) + ringing·e^(-t/30ns)·sin(2πt/10ns) from t = 0, in amperes.</summary>
        internal static Func<double, double> Hbm(double amplitude, double rise, double decay, double ringing = 0) => t => t < 0 ? 0
            : amplitude * (System.Math.Exp(-t / decay) - System.Math.Exp(-t / rise)) + ringing * System.Math.Exp(-t / 30e-9) * System.Math.Sin(2 * System.Math.PI * t / 10e-9);

        /// <summary>
        /// Shared constructor arguments; only the noise and double-peak flags vary between tests.
        /// </summary>
        private static HBM0OhmJS001Standard Hbm0(Waveform waveform, double volts, bool noise = false, bool doublePeak = false)
            => new HBM0OhmJS001Standard(noise, -2e-9, 40e-9, doublePeak, 10, 50, waveform, volts);

        [Theory]
        [InlineData(-1000)]
        [InlineData(2000)]
        public void HBM0Ohm_DoubleExponentialPulse_IsMeasuredAndLimitedWithThePolarityOfTheVoltage(double volts)
        {
            // nominal is |V|/1500, so 2000 V gives about 1.333 and -1000 V about 0.667, carried
            // with the voltage's sign.
            double sign = System.Math.Sign(volts), nominal = System.Math.Abs(volts) / 1500;
            var hbm = Hbm0(Sampled(Hbm(sign * nominal, 2e-9, 150e-9), -20e-9, 1000e-9, 0.2e-9), volts);

            // Ratios to the signed nominal make these checks independent of voltage and polarity.
            Assert.Equal(0.9326, hbm.PeakCurrentValue / (sign * nominal), 4);
            Assert.Equal(0.9307, hbm.IpsMaxDataPoint.Y / (sign * nominal), 4);
            Assert.Equal(8.8e-9, hbm.PeakCurrentDataPoint.X, 12);
            Assert.Equal(hbm.PeakCurrentValue, hbm.PeakCurrentDataPoint.Y);
            var p = hbm.AbsoluteIpsPolynomial;
            double t = hbm.PeakCurrentDataPoint.X;
            // The peak value is the fitted polynomial at the peak time, taken in absolute value,
            // then given the pulse's sign.
            Assert.Equal(System.Math.Abs(hbm.PeakCurrentValue), p.A0 + t * (p.A1 + t * (p.A2 + t * (p.A3 + t * (p.A4 + t * p.A5)))), 6);
            // The limits are 90 % and 110 % of nominal with the voltage's sign, so at -1000 V the
            // minimum is about -0.6 and the maximum about -0.733.
            Assert.Equal(new[] { 0.9 * nominal * sign, 1.1 * nominal * sign }, new[] { hbm.PeakCurrentAllowedMinimum, hbm.PeakCurrentAllowedMaximum });
            // Rise time runs between the points at 10 % and 90 % of the peak, 3.818 ns for a 2 ns
            // rise constant.
            Assert.Equal(3.818, hbm.RiseTimeValue * 1e9, 3);
            Assert.Equal(hbm.RiseTimeValue, hbm.RiseTimeEndDataPoint.X - hbm.RiseTimeStartDataPoint.X, 15);
            Assert.Equal(new[] { 0.1 * hbm.PeakCurrentValue, 0.9 * hbm.PeakCurrentValue }, new[] { hbm.RiseTimeStartDataPoint.Y, hbm.RiseTimeEndDataPoint.Y });
            // Decay ends where the current falls to peak/e, 151.67 ns for a 150 ns decay constant.
            Assert.Equal(151.67, hbm.DecayTimeValue * 1e9, 2);
            Assert.Equal(hbm.PeakCurrentValue / System.Math.E, hbm.DecayTimeEndDataPoint.Y, 12);
            // With no added ringing the ring measure is 0.0028.
            Assert.Equal(0.0028, hbm.TotalRingPercentValue, 4);
            Assert.True(hbm.PeakCurrentIsPassing && hbm.RiseTimeIsPassing && hbm.DecayTimeIsPassing && hbm.TotalRingIsPassing);
        }

        /// <summary>
        /// Each failing row changes one thing: amplitude 0.8 fails only peak current, a 0.2 ns rise
        /// only rise time, a 110 ns decay only decay time, and ringing of 0.3 of nominal fails
        /// rise, decay and ring while the peak still passes.
        /// </summary>
        [Theory]
        [InlineData(1.0, 2, 150, 0.05, true, true, true, true)]
        [InlineData(0.8, 2, 150, 0, false, true, true, true)]
        [InlineData(1.0, 0.2, 150, 0, true, false, true, true)]
        [InlineData(1.0, 2, 110, 0, true, true, false, true)]
        [InlineData(1.0, 2, 150, 0.3, true, false, false, false)]
        public void HBM0Ohm_EachMeasurementPassesOrFailsOnItsOwnLimits(double amplitude, double riseNs, double decayNs, double ringing,
            bool ips, bool rise, bool decay, bool ring)
        {
            double nominal = 1000 / 1500.0;
            var hbm = Hbm0(Sampled(Hbm(amplitude * nominal, riseNs * 1e-9, decayNs * 1e-9, ringing * nominal), -20e-9, 1000e-9, 0.2e-9), 1000);

            Assert.Equal(new[] { ips, rise, decay, ring },
                new[] { hbm.PeakCurrentIsPassing, hbm.RiseTimeIsPassing, hbm.DecayTimeIsPassing, hbm.TotalRingIsPassing });
        }

        /// <summary>
        /// A Gaussian spike 1.2 times nominal and 0.5 ns wide sits at spikeNs beside the pulse
        /// delayed by delayNs. With the noise option a spike at -5 ns is ignored, so the peak is
        /// the pulse's own at 8.8 ns; without it the spike wins. With the double-peak option a
        /// spike at 2 ns before a pulse delayed by 10 ns gives the hump at 18.8 ns.
        /// </summary>
        [Theory]
        [InlineData(-5, 0, true, false, 8.8)]   // pre-pulse noise ignored before the cutoff
        [InlineData(-5, 0, false, false, -5)]
        [InlineData(2, 10, false, true, 18.8)]  // the hump after a leading spike is the main peak
        [InlineData(2, 10, false, false, 2)]
        public void HBM0Ohm_NoiseAndDoublePeakOptionsChooseThePeak(double spikeNs, double delayNs, bool noise, bool doublePeak, double peakNs)
        {
            double nominal = 1000 / 1500.0;
            var pulse = Hbm(nominal, 2e-9, 150e-9);
            var hbm = Hbm0(Sampled(t => pulse(t - delayNs * 1e-9) + 1.2 * nominal * System.Math.Exp(-System.Math.Pow((t - spikeNs * 1e-9) / 0.5e-9, 2)),
                -20e-9, 1000e-9, 0.2e-9), 1000, noise, doublePeak);

            Assert.Equal(peakNs, hbm.PeakCurrentDataPoint.X * 1e9, 6);
        }

        [Theory]
        [InlineData(1000, 0.5, 5, true, true)]
        [InlineData(-4000, 2.0, 5, true, true)]
        [InlineData(1000, 0.3, 5, false, true)]
        [InlineData(1000, 0.5, 1.5, true, false)]
        public void HBM500Ohm_PeakIsTheLargestSampleWithinItsLimits(double volts, double amplitude, double riseNs, bool ipr, bool rise)
        {
            // Peak of e^(-t/150)-e^(-t/5) is about 0.86 of the amplitude: 0.5 at 1000 V gives
            // about 0.43 A, inside 0.375..0.55 A; 0.3 gives about 0.26 and fails; 2.0 at -4000 V
            // gives about -1.72, inside -1.5..-2.2.
            double sign = System.Math.Sign(volts);
            var waveform = Sampled(Hbm(sign * amplitude, riseNs * 1e-9, 150e-9), -20e-9, 600e-9, 0.2e-9);
            var hbm = new HBM500OhmJS001Standard(waveform, volts);

            // The 500 Ω peak is the raw sample furthest in the voltage's direction; multiplying by
            // the sign before Max picks the most negative sample for negative voltages.
            Assert.Equal(waveform.DataPoints.Select(p => p.Y * sign).Max() * sign, hbm.PeakCurrentValue);
            Assert.Equal(new[] { sign * 0.375e-3 * System.Math.Abs(volts), sign * 0.55e-3 * System.Math.Abs(volts) },
                new[] { hbm.PeakCurrentAllowedMinimum, hbm.PeakCurrentAllowedMaximum });
            Assert.Equal(new[] { ipr, rise }, new[] { hbm.PeakCurrentIsPassing, hbm.RiseTimeIsPassing });
        }

        [Theory]
        [InlineData(false, false, 500, 12.9, 1.0, 0.5, true, true, true, true)]
        [InlineData(true, false, 500, 18.2, 1.5, 1.0, true, true, true, true)]
        [InlineData(false, true, -250, 7.86, 1.0, 0.5, true, true, true, true)]
        [InlineData(true, true, 1000, 44, 1.5, 1.0, true, false, false, true)]
        [InlineData(false, false, 750, 12.9, 1.0, 3.0, false, true, true, false)]
        public void CDM_DampedOscillationIsJudgedByModuleOscilloscopeAndTestCondition(bool large, bool highBandwidth, double volts,
            double amplitude, double halfPeriodNs, double decayNs, bool ip, bool rise, bool fwhm, bool undershoot)
        {
            // A damped sine amplitude·e^(-t/decay)·sin(πt/halfPeriod), sampled every 10 ps from -1
            // to 5 ns; the large and high-bandwidth flags choose the limit set.
            double sign = System.Math.Sign(volts);
            var cdm = new CDMJS002Standard(Sampled(t => t < 0 ? 0 : sign * amplitude * System.Math.Exp(-t / (decayNs * 1e-9)) * System.Math.Sin(System.Math.PI * t / (halfPeriodNs * 1e-9)),
                -1e-9, 5e-9, 0.01e-9), volts, large, highBandwidth);

            // Successive extremes of a damped sine differ by e^(-half period / decay time).
            Assert.Equal(-System.Math.Exp(-halfPeriodNs / decayNs), cdm.UndershootValue / cdm.PeakCurrentValue, 6);
            Assert.Equal(cdm.UndershootValue, cdm.UndershootDataPoint.Y);
            Assert.Equal(cdm.FullWidthHalfMaxValue, cdm.FullWidthHalfMaxEndDataPoint.X - cdm.FullWidthHalfMaxStartDataPoint.X, 15);
            // The undershoot limit is a fraction of the peak with the opposite sign.
            Assert.Equal(-cdm.UndershootAllowedMaximumPercent * cdm.PeakCurrentValue, cdm.UndershootAllowedMaximumValue, 12);
            // Both peak limits share the voltage's sign, and the maximum exceeds the minimum in
            // magnitude.
            Assert.True(sign * cdm.PeakCurrentAllowedMinimum > 0 && sign * cdm.PeakCurrentAllowedMaximum > sign * cdm.PeakCurrentAllowedMinimum);
            Assert.Equal(new[] { ip, rise, fwhm, undershoot },
                new[] { cdm.PeakCurrentIsPassing, cdm.RiseTimeIsPassing, cdm.FullWidthHalfMaxIsPassing, cdm.UndershootIsPassing });
        }

        [Fact]
        public void CDM_UndershootOfANoisyPulseIsItsLowestSampleAfterTheZeroCrossing()
        {
            // Large target at -500 V: Ip 9.6 A, then an undershoot of 0.62 Ip (limit 0.5) under 1 % rms noise.
            var noise = new Random(1);
            // Uniform noise within ±0.096·√3 has an rms of 0.096, 1 % of 9.6; seed 1 keeps it
            // repeatable, and e^(-1/2.09) ≈ 0.62 gives the undershoot ratio.
            var cdm = new CDMJS002Standard(Sampled(t => (t < 0 ? 0 : -9.6 * System.Math.Exp(-t / 2.09e-9) * System.Math.Sin(System.Math.PI * t / 1e-9))
                + 0.096 * System.Math.Sqrt(3) * (2 * noise.NextDouble() - 1), -1e-9, 5e-9, 0.01e-9), -500, true, false);

            // One decimal place leaves room for the noise on the lowest sample.
            Assert.Equal(0.62, cdm.UndershootValue / -cdm.PeakCurrentValue, 1);
            Assert.False(cdm.UndershootIsPassing);
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(2, false)]
        [InlineData(400, true)]
        public void EmptyShortOrNaNData_GivesNaNAndFailsButKeepsTheLimits(int count, bool withNaN)
        {
            // 400 samples holding one NaN, at index 10, are enough to make every measurement NaN.
            var waveform = new Waveform(Enumerable.Range(0, count).Select(i => new DataPoint(i * 1e-9, withNaN && i == 10 ? double.NaN : 0.5)));
            var standards = new IPulseStandard[]
            {
                Hbm0(waveform, -1500), new HBM500OhmJS001Standard(waveform, -1500), new CDMJS002Standard(waveform, -1500, false, false),
            };

            foreach (var standard in standards)
            {
                Assert.True(double.IsNaN(standard.PeakCurrentValue) && double.IsNaN(standard.RiseTimeValue));
                Assert.True(double.IsNaN(standard.PeakCurrentDataPoint.X) && double.IsNaN(standard.RiseTimeEndDataPoint.Y));
                Assert.False(standard.PeakCurrentIsPassing || standard.RiseTimeIsPassing);
                // The limits still come from -1500 V, so both are negative and the maximum is the
                // more negative.
                Assert.True(standard.PeakCurrentAllowedMaximum < standard.PeakCurrentAllowedMinimum && standard.PeakCurrentAllowedMinimum < 0);
            }

            // The casts reach measurements beyond IPulseStandard: decay, ring and polynomial for
            // HBM, width and undershoot for CDM.
            var hbm = (IHBM0OhmStandard)standards[0];
            var cdm = (ICDMStandard)standards[2];
            Assert.True(double.IsNaN(hbm.DecayTimeValue) && double.IsNaN(hbm.TotalRingPercentValue) && double.IsNaN(hbm.AbsoluteIpsPolynomial.A0));
            Assert.True(double.IsNaN(cdm.FullWidthHalfMaxValue) && double.IsNaN(cdm.UndershootValue) && double.IsNaN(cdm.UndershootDataPoint.X));
            Assert.False(hbm.DecayTimeIsPassing || hbm.TotalRingIsPassing || cdm.FullWidthHalfMaxIsPassing || cdm.UndershootIsPassing);
        }
    }
}
