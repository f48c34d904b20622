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
            while (compensateForNoise && first < T.Length && T[first] < compensateForNoiseCutoffTime)
            {
                first++;
            }

            int m = ArgMax(first), p = m;
            IpsMaxDataPoint = Point(m < 0 ? double.NaN : T[m], m < 0 ? double.NaN : A[m]);
            double dip = m < 0 ? double.NaN : A[m];
            for (int q = m + 1; findDoublePeak && m >= 0 && q + 1 < A.Length && T[q] <= T[m] + window; q++)
            {
                dip = System.Math.Min(dip, A[q]);
                if (A[q - 1] < A[q] && A[q] >= A[q + 1] && A[q] >= doublePeakLowerPercentCutoff / 100 * A[m]
                    && A[q] - dip >= doublePeakPercentIncrease / 100 * A[m])
                {
                    p = q;
                    break;
                }
            }

            // Fit in u = (t - centre) / half over the window [tp, tp + window], then expand to absolute time.
            int[] fitted = Enumerable.Range(0, T.Length).Where(i => p >= 0 && T[i] >= T[p] && T[i] <= T[p] + window).ToArray();
            double tp = p < 0 ? double.NaN : T[p], half = window / 2, centre = tp + half;
            double[] b = fitted.Length < 2 ? null
                : LeastSquares(fitted.Select(i => (T[i] - centre) / half).ToArray(), fitted.Select(i => A[i]).ToArray(),
                    System.Math.Min(5, fitted.Length - 1));
            double[] a = new double[6];
            for (int j = 0; j < 6; j++)
            {
                a[j] = b == null ? double.NaN : 0;
                for (int k = j; b != null && k < b.Length; k++)
                {
                    a[j] += b[k] * Binomial(k, j) * System.Math.Pow(-centre, k - j) / System.Math.Pow(half, k);
                }
            }

            AbsoluteIpsPolynomial = new FifthDegreePolynomial(a[0], a[1], a[2], a[3], a[4], a[5]);
            double Fit(double t)
            {
                double sum = b == null ? double.NaN : 0;
                for (int k = (b?.Length ?? 0) - 1; k >= 0; k--)
                {
                    sum = sum * (t - centre) / half + b[k];
                }

                return sum;
            }

            double ips = Fit(tp), nominal = System.Math.Abs(signedVoltage) / 1500;
            MeasurePeakAndRise(p, ips, 0.9 * nominal, 1.1 * nominal, 2.0e-9, 10e-9, first);

            double decayEnd = Cross(ips / System.Math.E, p, +1);
            DecayTimeStartDataPoint = Point(tp, ips);
            DecayTimeEndDataPoint = Point(decayEnd, ips / System.Math.E);
            DecayTimeValue = decayEnd - tp;
            DecayTimeAllowedMinimum = 130e-9;
            DecayTimeAllowedMaximum = 170e-9;
            DecayTimeIsPassing = Within(DecayTimeValue, DecayTimeAllowedMinimum, DecayTimeAllowedMaximum);

            // The samples furthest above (1) and below (2) the fit; their distances add up to the peak-to-peak ringing.
            double[] residual = fitted.Select(i => A[i] - Fit(T[i])).ToArray();
            int above = b == null ? -1 : fitted[System.Array.IndexOf(residual, residual.Max())];
            int below = b == null ? -1 : fitted[System.Array.IndexOf(residual, residual.Min())];
            Ring1PeakDataPoint = b == null ? new DataPoint(double.NaN, double.NaN) : new DataPoint(T[above], A[above]);
            Ring2PeakDataPoint = b == null ? new DataPoint(double.NaN, double.NaN) : new DataPoint(T[below], A[below]);
            TotalRingPercentValue = b == null ? double.NaN : (residual.Max() - residual.Min()) / ips;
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
