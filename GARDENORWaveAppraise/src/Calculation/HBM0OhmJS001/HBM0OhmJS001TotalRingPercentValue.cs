/*
 * Forwards the standard's TotalRingPercentValue as a double output, passing the value through
 * without scaling or conversion.
 */
namespace GARDENOR.WaveAppraise.Calculation.HBM0OhmJS001
{
    using GARDENOR.Math.Pipelined;
    using ESDWaveformVerifier;

    public class HBM0OhmJS001TotalRingPercentValue : Element
    {
        internal double Operation(IHBM0OhmStandard hbm0OhmJS001Standard)
        {
            return hbm0OhmJS001Standard.TotalRingPercentValue;
        }
    }
}
