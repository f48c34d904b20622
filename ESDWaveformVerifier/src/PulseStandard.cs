using System.Linq;
using ESDWaveformVerifier.DataTypes;

namespace ESDWaveformVerifier
{
    /// <summary>
    /// Common ground of the standards. The waveform is sorted by time and its currents are multiplied by the
    /// polarity (+1 when the signed voltage is zero or positive, else -1), so every pulse is measured as a
    /// positive one; signed results are multiplied by the polarity again. A waveform with fewer than three
    /// points or any NaN counts as empty: its values are NaN, its points (NaN, NaN) and its verdicts false,
    /// while the limits still follow from the voltage. All evaluation happens in the constructors; the members
    /// only report.
    /// </summary>
    public abstract class PulseStandard : IPulseStandard
    {
        /// <summary>
        /// The sample times in seconds, in ascending order.
        /// </summary>
        protected readonly double[] times;
        /// <summary>
        /// The sample currents in amperes, multiplied by the polarity, at the same index as their times.
        /// </summary>
        protected readonly double[] currents;
        /// <summary>
        /// +1 when the signed voltage is zero or positive, else -1.
        /// </summary>
        protected readonly double polarity;

        /// <summary>
        /// Sorts the waveform by time and normalises its currents to a positive pulse; an empty waveform when it has
        /// fewer than three points or any NaN.
        /// </summary>
        protected PulseStandard(Waveform waveform, double signedVoltage)
        {
            polarity = signedVoltage >= 0 ? 1 : -1;
            var points = (waveform?.DataPoints ?? new DataPoint[0]).OrderBy(point => point.X).ToArray();
            if (points.Length < 3 || points.Any(point => double.IsNaN(point.X) || double.IsNaN(point.Y)))
            {
                points = new DataPoint[0];
            }

            times = points.Select(point => point.X).ToArray();
            currents = points.Select(point => polarity * point.Y).ToArray();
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
        /// Reports the peak current peakCurrent (at sample peakIndex; peakIndex &lt; 0 when there is none) against
        /// minimum..maximum and measures the rise time from 10 % to 90 % of peakCurrent, searching back from the peak,
        /// but not before sample floor, against riseMinimum..riseMaximum (seconds).
        /// </summary>
        protected void MeasurePeakAndRise(int peakIndex, double peakCurrent, double minimum, double maximum,
            double riseMinimum, double riseMaximum, int floor = 0)
        {
            PeakCurrentValue = polarity * peakCurrent;
            PeakCurrentDataPoint = Point(peakIndex < 0 ? double.NaN : times[peakIndex], peakCurrent);
            PeakCurrentAllowedMinimum = polarity * minimum;
            PeakCurrentAllowedMaximum = polarity * maximum;
            PeakCurrentIsPassing = Within(peakCurrent, minimum, maximum);

            double start = Cross(0.1 * peakCurrent, peakIndex, -1, floor);
            double end = Cross(0.9 * peakCurrent, peakIndex, -1, floor);
            RiseTimeStartDataPoint = Point(start, 0.1 * peakCurrent);
            RiseTimeEndDataPoint = Point(end, 0.9 * peakCurrent);
            RiseTimeValue = end - start;
            RiseTimeAllowedMinimum = riseMinimum;
            RiseTimeAllowedMaximum = riseMaximum;
            RiseTimeIsPassing = Within(RiseTimeValue, riseMinimum, riseMaximum);
        }

        /// <summary>First index of the largest sample at or after index from; -1 when there is none.</summary>
        protected int ArgMax(int from)
        {
            int largestIndex = -1;
            for (int i = from; i < currents.Length; i++)
            {
                if (largestIndex < 0 || currents[i] > currents[largestIndex])
                {
                    largestIndex = i;
                }
            }

            return largestIndex;
        }

        /// <summary>
        /// Walks from sample start in steps of step (-1 back, +1 forward, not before sample floor) to the first
        /// sample below level and returns the time where the line from the sample before it crosses level.
        /// NaN when start is below level or the walk ends first.
        /// </summary>
        protected double Cross(double level, int start, int step, int floor = 0)
        {
            for (int i = start; i >= floor && i >= 0 && i < currents.Length; i += step)
            {
                if (currents[i] < level)
                {
                    int previous = i - step;
                    return i == start ? double.NaN
                        : times[previous] + (level - currents[previous]) * (times[i] - times[previous]) / (currents[i] - currents[previous]);
                }
            }

            return double.NaN;
        }

        /// <summary>The point (time, polarity·current); (NaN, NaN) when time is NaN.</summary>
        protected DataPoint Point(double time, double current)
        {
            return double.IsNaN(time) ? new DataPoint(double.NaN, double.NaN) : new DataPoint(time, polarity * current);
        }

        /// <summary>Inclusive range test; NaN never passes.</summary>
        protected static bool Within(double value, double minimum, double maximum)
        {
            return value >= minimum && value <= maximum;
        }
    }
}
