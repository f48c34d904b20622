/*
 * Returns the standard's PeakCurrentIsPassing verdict as a bool output; the comparison against the
 * limits happens inside the standard.
 */
namespace GARDENOR.WaveAppraise.Calculation.HBM0OhmJS001
{
    using ESDWaveformVerifier;
    using GARDENOR.Math.Pipelined;

    public class HBM0OhmJS001PeakCurrentIsPassing : Element
    {
        internal bool Operation(IHBM0OhmStandard hbm0OhmJS001Standard)
        {
            return hbm0OhmJS001Standard.PeakCurrentIsPassing;
        }
    }
}
