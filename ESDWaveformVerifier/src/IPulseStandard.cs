using ESDWaveformVerifier.DataTypes;

namespace ESDWaveformVerifier
{
    /// <summary>
    /// What every standard reports of a pulse: its peak current and its rise time (10 % to 90 % of the peak
    /// current), each with its allowed range and verdict. Currents and limits carry the sign of the test
    /// voltage; a value that cannot be measured is NaN and fails.
    /// </summary>
    public interface IPulseStandard
    {
        double PeakCurrentValue { get; }
        DataPoint PeakCurrentDataPoint { get; }
        double PeakCurrentAllowedMinimum { get; }
        double PeakCurrentAllowedMaximum { get; }
        bool PeakCurrentIsPassing { get; }

        /// <summary>Where the rising edge passes 10 % of the peak current.</summary>
        DataPoint RiseTimeStartDataPoint { get; }
        /// <summary>Where the rising edge passes 90 % of the peak current.</summary>
        DataPoint RiseTimeEndDataPoint { get; }
        /// <summary>Rise time in seconds, with its limits.</summary>
        double RiseTimeValue { get; }
        double RiseTimeAllowedMinimum { get; }
        double RiseTimeAllowedMaximum { get; }
        bool RiseTimeIsPassing { get; }
    }
}
