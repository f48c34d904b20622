/*
 * Returns the standard's RiseTimeIsPassing verdict as a bool output; the pass decision is made by
 * the standard itself.
 */
namespace GARDENOR.WaveAppraise.Calculation.HBM0OhmJS001
{
    using GARDENOR.Math.Pipelined;
    using ESDWaveformVerifier;

    public class HBM0OhmJS001RiseTimeIsPassing : Element
    {
        internal bool Operation(IHBM0OhmStandard hbm0OhmJS001Standard)
        {
            return hbm0OhmJS001Standard.RiseTimeIsPassing;
        }
    }
}
