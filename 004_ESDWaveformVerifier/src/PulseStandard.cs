using System.Linq;
using ESDWaveformVerifier.DataTypes;

namespace ESDWaveformVerifier
{
    /// <summary>
    /// Common ground of the standards. The waveform is sorted by time and its currents are multiplied by the
    /// polarity s (+1 when the signed voltage is zero or positive, else -1), so every pulse is measured as a
    /// positive one; signed results are multiplied by s again. A waveform with fewer than three points or any
    /// NaN counts as empty: its values are NaN, its points (NaN, NaN) and its verdicts false, while the limits
    /// still follow from the voltage. All evaluation happens in the constructors; the members only report.
    /// </summary>
    public abstract class PulseStandard : IPulseStandard
    {
        private protected readonly double[] T, A;
        private protected readonly double Sign;

        private protected PulseStandard(Waveform waveform, double signedVoltage)
        {
            Sign = signedVoltage >= 0 ? 1 : -1;
            var points = (waveform?.DataPoints ?? new DataPoint[0]).OrderBy(p => p.X).ToArray();
            if (points.Length < 3 || points.Any(p => double.IsNaN(p.X) || double.IsNaN(p.Y)))
            {
                points = new DataPoint[0];
            }

            T = points.Select(p => p.X).ToArray();
            A = points.Select(p => Sign * p.Y).ToArray();
        }

        public double PeakCurrentValue { get; private set; }
        public DataPoint PeakCurrentDataPoint { get; private set; }
        public double PeakCurrentAllowedMinimum { get; private set; }
        public double PeakCurrentAllowedMaximum { get; private set; }
        public bool PeakCurrentIsPassing { get; private set; }
        public DataPoint RiseTimeStartDataPoint { get; private set; }
        public DataPoint RiseTimeEndDataPoint { get; private set; }
        public double RiseTimeValue { get; private set; }
        public double RiseTimeAllowedMinimum { get; private set; }
        public double RiseTimeAllowedMaximum { get; private set; }
        public bool RiseTimeIsPassing { get; private set; }

        /// <summary>
        /// Reports the peak current ip (at sample p; p &lt; 0 when there is none) against minimum..maximum and
        /// measures the rise time from 10 % to 90 % of ip, searching back from the peak, but not before
        /// sample floor, against riseMinimum..riseMaximum (seconds).
        /// </summary>
        private protected void MeasurePeakAndRise(int p, double ip, double minimum, double maximum,
            double riseMinimum, double riseMaximum, int floor = 0)
        {
            PeakCurrentValue = Sign * ip;
            PeakCurrentDataPoint = Point(p < 0 ? double.NaN : T[p], ip);
            PeakCurrentAllowedMinimum = Sign * minimum;
            PeakCurrentAllowedMaximum = Sign * maximum;
            PeakCurrentIsPassing = Within(ip, minimum, maximum);

            double start = Cross(0.1 * ip, p, -1, floor), end = Cross(0.9 * ip, p, -1, floor);
            RiseTimeStartDataPoint = Point(start, 0.1 * ip);
            RiseTimeEndDataPoint = Point(end, 0.9 * ip);
            RiseTimeValue = end - start;
            RiseTimeAllowedMinimum = riseMinimum;
            RiseTimeAllowedMaximum = riseMaximum;
            RiseTimeIsPassing = Within(RiseTimeValue, riseMinimum, riseMaximum);
        }

        /// <summary>First index of the largest sample at or after index from; -1 when there is none.</summary>
        private protected int ArgMax(int from)
        {
            int m = -1;
            for (int i = from; i < A.Length; i++)
            {
                if (m < 0 || A[i] > A[m])
                {
                    m = i;
                }
            }

            return m;
        }

        /// <summary>
        /// Walks from sample start in steps of step (-1 back, +1 forward, not before sample floor) to the first
        /// sample below level and returns the time where the line from the sample before it crosses level.
        /// NaN when start is below level or the walk ends first.
        /// </summary>
        private protected double Cross(double level, int start, int step, int floor = 0)
        {
            for (int i = start; i >= floor && i >= 0 && i < A.Length; i += step)
            {
                if (A[i] < level)
                {
                    int j = i - step;
                    return i == start ? double.NaN : T[j] + (level - A[j]) * (T[i] - T[j]) / (A[i] - A[j]);
                }
            }

            return double.NaN;
        }

        /// <summary>The point (t, s·current); (NaN, NaN) when t is NaN.</summary>
        private protected DataPoint Point(double t, double current)
        {
            return double.IsNaN(t) ? new DataPoint(double.NaN, double.NaN) : new DataPoint(t, Sign * current);
        }

        /// <summary>Inclusive range test; NaN never passes.</summary>
        private protected static bool Within(double value, double minimum, double maximum)
        {
            return value >= minimum && value <= maximum;
        }
    }
}
