using System.Linq;
using ESDWaveformVerifier.DataTypes;

namespace ESDWaveformVerifier.HBM0OhmJS001
{
    /// <summary>
    /// JS-001 HBM verification with the shorting wire (0 ohm): Ips = |V|/1500 ±10 %, rise time (10 % to 90 % of
    /// Ips) 2 to 10 ns, decay time (Ips down to Ips/e) 130 to 170 ns, ringing at most 15 % of Ips.
    /// Ips is read at the peak time from a least-squares polynomial (degree up to five) fitted to the current
    /// from the peak over the peak current derivation offset time, which averages out the ringing; the ringing
    /// is the spread of the samples about that fit.
    /// </summary>
    public class HBM0OhmJS001Standard : PulseStandard, IHBM0OhmStandard
    {
        /// <param name="compensateForNoise">Ignore the samples before compensateForNoiseCutoffTime (pre-pulse noise) in every search.</param>
        /// <param name="peakCurrentDerivationOffsetTime">Length in seconds of the fit window that starts at the peak.</param>
        /// <param name="findDoublePeak">Take the main peak from a second hump after the largest sample, when that hump
        /// (within the fit window length after it) reaches doublePeakLowerPercentCutoff % of the largest sample and rises
        /// doublePeakPercentIncrease % of it above the dip before it.</param>
        public HBM0OhmJS001Standard(bool compensateForNoise, double compensateForNoiseCutoffTime,
            double peakCurrentDerivationOffsetTime, bool findDoublePeak, double doublePeakPercentIncrease,
            double doublePeakLowerPercentCutoff, Waveform waveform, double signedVoltage)
            : base(waveform, signedVoltage)
        {
            double window = peakCurrentDerivationOffsetTime;
            int first = 0;
            while (compensateForNoise && first < times.Length && times[first] < compensateForNoiseCutoffTime)
            {
                first++;
            }

            int largestIndex = ArgMax(first);
            int peakIndex = largestIndex;
            IpsMaxDataPoint = Point(largestIndex < 0 ? double.NaN : times[largestIndex], largestIndex < 0 ? double.NaN : currents[largestIndex]);
            double dip = largestIndex < 0 ? double.NaN : currents[largestIndex];
            for (int humpIndex = largestIndex + 1; findDoublePeak && largestIndex >= 0 && humpIndex + 1 < currents.Length
                && times[humpIndex] <= times[largestIndex] + window; humpIndex++)
            {
                dip = System.Math.Min(dip, currents[humpIndex]);
                if (currents[humpIndex - 1] < currents[humpIndex] && currents[humpIndex] >= currents[humpIndex + 1]
                    && currents[humpIndex] >= doublePeakLowerPercentCutoff / 100 * currents[largestIndex]
                    && currents[humpIndex] - dip >= doublePeakPercentIncrease / 100 * currents[largestIndex])
                {
                    peakIndex = humpIndex;
                    break;
                }
            }

            // Fit in u = (t - centre) / half over the window [peakTime, peakTime + window], then expand to absolute time.
            int[] fitted = Enumerable.Range(0, times.Length)
                .Where(i => peakIndex >= 0 && times[i] >= times[peakIndex] && times[i] <= times[peakIndex] + window).ToArray();
            double peakTime = peakIndex < 0 ? double.NaN : times[peakIndex];
            double half = window / 2;
            double centre = peakTime + half;
            double[] scaledCoefficients = fitted.Length < 2 ? null
                : LeastSquares(fitted.Select(i => (times[i] - centre) / half).ToArray(), fitted.Select(i => currents[i]).ToArray(),
                    System.Math.Min(5, fitted.Length - 1));
            double[] coefficients = new double[6];
            for (int j = 0; j < 6; j++)
            {
                coefficients[j] = scaledCoefficients == null ? double.NaN : 0;
                for (int k = j; scaledCoefficients != null && k < scaledCoefficients.Length; k++)
                {
                    coefficients[j] += scaledCoefficients[k] * Binomial(k, j) * System.Math.Pow(-centre, k - j) / System.Math.Pow(half, k);
                }
            }

            AbsoluteIpsPolynomial = new FifthDegreePolynomial(coefficients[0], coefficients[1], coefficients[2], coefficients[3],
                coefficients[4], coefficients[5]);
            double Fit(double time)
            {
                double sum = scaledCoefficients == null ? double.NaN : 0;
                for (int k = (scaledCoefficients?.Length ?? 0) - 1; k >= 0; k--)
                {
                    sum = sum * (time - centre) / half + scaledCoefficients[k];
                }

                return sum;
            }

            double peakCurrent = Fit(peakTime);
            double nominal = System.Math.Abs(signedVoltage) / 1500;
            MeasurePeakAndRise(peakIndex, peakCurrent, 0.9 * nominal, 1.1 * nominal, 2.0e-9, 10e-9, first);

            double decayEnd = Cross(peakCurrent / System.Math.E, peakIndex, +1);
            DecayTimeStartDataPoint = Point(peakTime, peakCurrent);
            DecayTimeEndDataPoint = Point(decayEnd, peakCurrent / System.Math.E);
            DecayTimeValue = decayEnd - peakTime;
            DecayTimeAllowedMinimum = 130e-9;
            DecayTimeAllowedMaximum = 170e-9;
            DecayTimeIsPassing = Within(DecayTimeValue, DecayTimeAllowedMinimum, DecayTimeAllowedMaximum);

            // The samples furthest above (1) and below (2) the fit; their distances add up to the peak-to-peak ringing.
            double[] residual = fitted.Select(i => currents[i] - Fit(times[i])).ToArray();
            int above = scaledCoefficients == null ? -1 : fitted[System.Array.IndexOf(residual, residual.Max())];
            int below = scaledCoefficients == null ? -1 : fitted[System.Array.IndexOf(residual, residual.Min())];
            Ring1PeakDataPoint = scaledCoefficients == null ? new DataPoint(double.NaN, double.NaN) : new DataPoint(times[above], currents[above]);
            Ring2PeakDataPoint = scaledCoefficients == null ? new DataPoint(double.NaN, double.NaN) : new DataPoint(times[below], currents[below]);
            TotalRingPercentValue = scaledCoefficients == null ? double.NaN : (residual.Max() - residual.Min()) / peakCurrent;
            TotalRingAllowedMaximum = 0.15;
            TotalRingIsPassing = Within(TotalRingPercentValue, double.NegativeInfinity, TotalRingAllowedMaximum);
        }

        public FifthDegreePolynomial AbsoluteIpsPolynomial { get; }
        public DataPoint IpsMaxDataPoint { get; }
        public DataPoint DecayTimeStartDataPoint { get; }
        public DataPoint DecayTimeEndDataPoint { get; }
        public double DecayTimeValue { get; }
        public double DecayTimeAllowedMinimum { get; }
        public double DecayTimeAllowedMaximum { get; }
        public bool DecayTimeIsPassing { get; }
        public DataPoint Ring1PeakDataPoint { get; }
        public DataPoint Ring2PeakDataPoint { get; }
        public double TotalRingPercentValue { get; }
        public double TotalRingAllowedMaximum { get; }
        public bool TotalRingIsPassing { get; }

        /// <summary>Coefficients c0..c(degree) of the least-squares polynomial through (x, y), from the normal equations.</summary>
        private static double[] LeastSquares(double[] x, double[] y, int degree)
        {
            int n = degree + 1;
            var m = new double[n, n + 1];
            for (int i = 0; i < x.Length; i++)
            {
                for (int r = 0; r < n; r++)
                {
                    for (int c = 0; c < n; c++)
                    {
                        m[r, c] += System.Math.Pow(x[i], r + c);
                    }

                    m[r, n] += System.Math.Pow(x[i], r) * y[i];
                }
            }

            // Gaussian elimination with partial pivoting, then back substitution.
            for (int col = 0; col < n; col++)
            {
                int pivot = Enumerable.Range(col, n - col).OrderByDescending(r => System.Math.Abs(m[r, col])).First();
                for (int c = 0; c <= n; c++)
                {
                    (m[col, c], m[pivot, c]) = (m[pivot, c], m[col, c]);
                }

                for (int r = col + 1; r < n; r++)
                {
                    double factor = m[r, col] / m[col, col];
                    for (int c = col; c <= n; c++)
                    {
                        m[r, c] -= factor * m[col, c];
                    }
                }
            }

            var coefficients = new double[n];
            for (int r = n - 1; r >= 0; r--)
            {
                double sum = m[r, n];
                for (int c = r + 1; c < n; c++)
                {
                    sum -= m[r, c] * coefficients[c];
                }

                coefficients[r] = sum / m[r, r];
            }

            return coefficients;
        }

        private static double Binomial(int n, int k)
        {
            double result = 1;
            for (int i = 1; i <= k; i++)
            {
                result = result * (n - k + i) / i;
            }

            return result;
        }
    }
}
