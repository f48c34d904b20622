/*
 * Passes the standard's PeakCurrentAllowedMinimum straight through as a double output, with no
 * conversion or range check applied.
 */
namespace GARDENOR.WaveAppraise.Calculation.HBM0OhmJS001
{
    using ESDWaveformVerifier;
    using GARDENOR.Math.Pipelined;

    public class HBM0OhmJS001PeakCurrentAllowedMinimum : Element
    {
        internal double Operation(IHBM0OhmStandard hbm0OhmJS001Standard)
        {
            return hbm0OhmJS001Standard.PeakCurrentAllowedMinimum;
        }
    }
}
