using ESDWaveformVerifier.DataTypes;

namespace ESDWaveformVerifier
{
    /// <summary>
    /// JS-002 CDM verification: peak current Ip, rise time, full width at half maximum and undershoot Ip2.
    /// </summary>
    public interface ICDMStandard : IPulseStandard
    {
        /// <summary>Where the first peak passes half of Ip on its rising and its falling side.</summary>
        DataPoint FullWidthHalfMaxStartDataPoint { get; }
        DataPoint FullWidthHalfMaxEndDataPoint { get; }
        /// <summary>Full width at half maximum in seconds, with its limits.</summary>
        double FullWidthHalfMaxValue { get; }
        double FullWidthHalfMaxAllowedMinimum { get; }
        double FullWidthHalfMaxAllowedMaximum { get; }
        bool FullWidthHalfMaxIsPassing { get; }

        /// <summary>Ip2, the largest current of opposite polarity after the main peak (0 when there is none), signed.</summary>
        double UndershootValue { get; }
        DataPoint UndershootDataPoint { get; }
        /// <summary>The largest allowed Ip2 as a fraction of Ip, and as a signed current.</summary>
        double UndershootAllowedMaximumPercent { get; }
        double UndershootAllowedMaximumValue { get; }
        bool UndershootIsPassing { get; }
    }
}
