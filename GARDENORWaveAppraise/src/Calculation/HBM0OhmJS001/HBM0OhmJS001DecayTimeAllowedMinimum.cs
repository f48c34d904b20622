/*
 * Passes the standard's DecayTimeAllowedMinimum straight through as a double pipeline output, with
 * no conversion or range check applied.
 */
namespace GARDENOR.WaveAppraise.Calculation.HBM0OhmJS001
{
    using GARDENOR.Math.Pipelined;
    using ESDWaveformVerifier;

    public class HBM0OhmJS001DecayTimeAllowedMinimum : Element
    {
        internal double Operation(IHBM0OhmStandard hbm0OhmJS001Standard)
        {
            return hbm0OhmJS001Standard.DecayTimeAllowedMinimum;
        }
    }
}
