using ESDWaveformVerifier.DataTypes;

namespace ESDWaveformVerifier.HBM500OhmJS001
{
    /// <summary>
    /// JS-001 HBM verification into the 500 ohm load. Ipr is the largest sample and must lie within 0.375 to
    /// 0.55 mA per volt (the standard's 0.375-0.55 A at 1 kV and 1.5-2.2 A at 4 kV, scaled linearly for other
    /// voltages); its rise time from 10 % to 90 % of Ipr must lie within 5 to 25 ns.
    /// </summary>
    public class HBM500OhmJS001Standard : PulseStandard, IHBM500OhmStandard
    {
        public HBM500OhmJS001Standard(Waveform waveform, double signedVoltage)
            : base(waveform, signedVoltage)
        {
            int peakIndex = ArgMax(0);
            double volts = System.Math.Abs(signedVoltage);
            MeasurePeakAndRise(peakIndex, peakIndex < 0 ? double.NaN : currents[peakIndex], 0.375e-3 * volts, 0.55e-3 * volts, 5e-9, 25e-9);
        }
    }
}
