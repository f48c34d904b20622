using ESDWaveformVerifier.DataTypes;

namespace ESDWaveformVerifier
{
    /// <summary>
    /// JS-001 HBM verification with the shorting wire (0 ohm): peak current Ips, rise time, decay time and ringing.
    /// </summary>
    public interface IHBM0OhmStandard : IPulseStandard
    {
        /// <summary>The fit of the polarity-normalised current after the peak from which Ips is read.</summary>
        FifthDegreePolynomial AbsoluteIpsPolynomial { get; }
        /// <summary>The largest sample (signed).</summary>
        DataPoint IpsMaxDataPoint { get; }

        /// <summary>Ips at the peak time and the point where the current has decayed to Ips/e.</summary>
        DataPoint DecayTimeStartDataPoint { get; }
        DataPoint DecayTimeEndDataPoint { get; }
        /// <summary>Decay time in seconds, with its limits.</summary>
        double DecayTimeValue { get; }
        double DecayTimeAllowedMinimum { get; }
        double DecayTimeAllowedMaximum { get; }
        bool DecayTimeIsPassing { get; }

        /// <summary>The samples (polarity-normalised) furthest above and below the fit.</summary>
        DataPoint Ring1PeakDataPoint { get; }
        DataPoint Ring2PeakDataPoint { get; }
        /// <summary>Peak-to-peak ringing about the fit as a fraction of Ips, with its limit.</summary>
        double TotalRingPercentValue { get; }
        double TotalRingAllowedMaximum { get; }
        bool TotalRingIsPassing { get; }
    }
}
