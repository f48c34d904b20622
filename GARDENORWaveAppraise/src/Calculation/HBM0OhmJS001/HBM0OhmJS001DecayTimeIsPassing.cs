/*
 * Returns the standard's DecayTimeIsPassing verdict as a bool output; the pass decision is made by
 * the standard itself.
 */
namespace GARDENOR.WaveAppraise.Calculation.HBM0OhmJS001
{
    using GARDENOR.Math.Pipelined;
    using ESDWaveformVerifier;

    public class HBM0OhmJS001DecayTimeIsPassing : Element
    {
        internal bool Operation(IHBM0OhmStandard hbm0OhmJS001Standard)
        {
            return hbm0OhmJS001Standard.DecayTimeIsPassing;
        }
    }
}
