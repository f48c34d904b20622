/*
 * Outputs just the Y value of the standard's IpsMaxDataPoint, so the point's X position is dropped
 * here.
 */
namespace GARDENOR.WaveAppraise.Calculation.HBM0OhmJS001
{
    using GARDENOR.Math.Pipelined;
    using ESDWaveformVerifier;


    public class HBM0OhmJS001IpsMaxValue : Element
    {
        internal double Operation(IHBM0OhmStandard hbm0OhmJS001Standard)
        {
            return hbm0OhmJS001Standard.IpsMaxDataPoint.Y;
        }
    }
}
