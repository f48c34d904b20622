using ESDWaveformVerifier.DataTypes;

namespace ESDWaveformVerifier.CDMJS002
{
    /// <summary>
    /// JS-002 field-induced CDM verification. Ip is the largest sample (the first peak); the rise time runs
    /// from 10 % to 90 % of Ip on the rising edge; the full width at half maximum is the width of the first
    /// peak at 50 % of Ip; the undershoot Ip2 is the lowest sample after the current first crosses
    /// zero (0 when it never does). Limits come from the verification table below by module (small or large
    /// target), oscilloscope class (1 GHz or high bandwidth) and, for Ip, the test condition |V|.
    /// </summary>
    public class CDMJS002Standard : PulseStandard, ICDMStandard
    {
        private static readonly double[] TestConditions = { 125, 250, 500, 750, 1000 };

        // Source: ANSI/ESDA/JEDEC JS-002-2018, Table 3 (1 GHz oscilloscope) and Table 4 (high-bandwidth
        // oscilloscope), verification module waveform parameters. Not checked here against the printed
        // tables: confirm every number before relying on a verdict.
        // Per row: Ip (A) at TC125, TC250, TC500, TC750, TC1000, Ip tolerance (fraction), rise time maximum (s),
        // full width at half maximum minimum and maximum (s), Ip2 maximum (fraction of Ip).
        private static readonly double[][] Limits =
        {
            /* small, 1 GHz          */ new[] { 1.45, 2.9, 5.75, 8.6, 11.5, 0.15, 350e-12, 325e-12, 725e-12, 0.70 },
            /* large, 1 GHz          */ new[] { 2.4, 4.8, 9.6, 14.4, 19.2, 0.15, 450e-12, 500e-12, 1000e-12, 0.50 },
            /* small, high bandwidth */ new[] { 1.75, 3.5, 7.0, 10.5, 14.0, 0.15, 250e-12, 250e-12, 600e-12, 0.70 },
            /* large, high bandwidth */ new[] { 2.9, 5.8, 11.6, 17.4, 23.2, 0.15, 300e-12, 400e-12, 900e-12, 0.50 },
        };

        public CDMJS002Standard(Waveform waveform, double signedVoltage, bool isLargeTarget, bool oscilloscopeIsHighBandwidth)
            : base(waveform, signedVoltage)
        {
            double[] row = Limits[(isLargeTarget ? 1 : 0) + (oscilloscopeIsHighBandwidth ? 2 : 0)];
            double nominal = NominalPeakCurrent(row, System.Math.Abs(signedVoltage));
            double tolerance = row[5];
            int peakIndex = ArgMax(0);
            double peakCurrent = peakIndex < 0 ? double.NaN : currents[peakIndex];
            MeasurePeakAndRise(peakIndex, peakCurrent, nominal * (1 - tolerance), nominal * (1 + tolerance), 0, row[6]);

            double start = Cross(0.5 * peakCurrent, peakIndex, -1);
            double end = Cross(0.5 * peakCurrent, peakIndex, +1);
            FullWidthHalfMaxStartDataPoint = Point(start, 0.5 * peakCurrent);
            FullWidthHalfMaxEndDataPoint = Point(end, 0.5 * peakCurrent);
            FullWidthHalfMaxValue = end - start;
            FullWidthHalfMaxAllowedMinimum = row[7];
            FullWidthHalfMaxAllowedMaximum = row[8];
            FullWidthHalfMaxIsPassing = Within(FullWidthHalfMaxValue, row[7], row[8]);

            int undershootIndex = peakIndex;
            while (undershootIndex >= 0 && undershootIndex < currents.Length && currents[undershootIndex] >= 0)
            {
                undershootIndex++;
            }

            for (int index = undershootIndex; undershootIndex >= 0 && index < currents.Length; index++)
            {
                undershootIndex = currents[index] < currents[undershootIndex] ? index : undershootIndex;
            }

            bool undershoot = undershootIndex >= 0 && undershootIndex < currents.Length;
            double undershootCurrent = peakIndex < 0 ? double.NaN : undershoot ? -currents[undershootIndex] : 0;
            UndershootValue = -polarity * undershootCurrent;
            UndershootDataPoint = undershoot ? Point(times[undershootIndex], -undershootCurrent) : Point(end, peakIndex < 0 ? double.NaN : 0);
            UndershootAllowedMaximumPercent = row[9];
            UndershootAllowedMaximumValue = -polarity * row[9] * peakCurrent;
            UndershootIsPassing = Within(undershootCurrent, 0, row[9] * peakCurrent);
        }

        public DataPoint FullWidthHalfMaxStartDataPoint { get; }
        public DataPoint FullWidthHalfMaxEndDataPoint { get; }
        public double FullWidthHalfMaxValue { get; }
        public double FullWidthHalfMaxAllowedMinimum { get; }
        public double FullWidthHalfMaxAllowedMaximum { get; }
        public bool FullWidthHalfMaxIsPassing { get; }
        public double UndershootValue { get; }
        public DataPoint UndershootDataPoint { get; }
        public double UndershootAllowedMaximumPercent { get; }
        public double UndershootAllowedMaximumValue { get; }
        public bool UndershootIsPassing { get; }

        /// <summary>
        /// Ip for the test condition volts: linear between the table's test conditions, proportional to the
        /// nearest one outside them.
        /// </summary>
        private static double NominalPeakCurrent(double[] row, double volts)
        {
            int last = TestConditions.Length - 1;
            if (volts <= TestConditions[0] || volts >= TestConditions[last])
            {
                int i = volts <= TestConditions[0] ? 0 : last;
                return row[i] * volts / TestConditions[i];
            }

            int k = 1;
            while (volts > TestConditions[k])
            {
                k++;
            }

            return row[k - 1] + (row[k] - row[k - 1]) * (volts - TestConditions[k - 1]) / (TestConditions[k] - TestConditions[k - 1]);
        }
    }
}
