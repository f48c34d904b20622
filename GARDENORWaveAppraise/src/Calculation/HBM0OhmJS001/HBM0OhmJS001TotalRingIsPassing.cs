/*
 * Returns the standard's TotalRingIsPassing verdict as a bool output; the comparison with the
 * allowed maximum happens inside the standard.
 */
namespace GARDENOR.WaveAppraise.Calculation.HBM0OhmJS001
{
    using GARDENOR.Math.Pipelined;
    using ESDWaveformVerifier;

    public class HBM0OhmJS001TotalRingIsPassing : Element
    {
        internal bool Operation(IHBM0OhmStandard hbm0OhmJS001Standard)
        {
            return hbm0OhmJS001Standard.TotalRingIsPassing;
        }
    }
}
