/*
 * Forwards the measured PeakCurrentValue from the standard as a double output; the imported
 * math-types namespace goes unused here.
 */
namespace GARDENOR.WaveAppraise.Calculation.HBM0OhmJS001
{
    using ESDWaveformVerifier;
    using GARDENOR.Math.Pipelined;
    using GARDENOR.Math.DataTypes;

    public class HBM0OhmJS001PeakCurrentValue : Element
    {
        internal double Operation(IHBM0OhmStandard hbm0OhmJS001Standard)
        {
            return hbm0OhmJS001Standard.PeakCurrentValue;
        }
    }
}
