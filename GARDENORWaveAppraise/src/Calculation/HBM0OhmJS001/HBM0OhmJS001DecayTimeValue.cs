/*
 * Forwards the measured DecayTimeValue from the standard as a double output, unchanged; a null
 * standard throws NullReferenceException.
 */
namespace GARDENOR.WaveAppraise.Calculation.HBM0OhmJS001
{
    using GARDENOR.Math.Pipelined;
    using ESDWaveformVerifier;

    public class HBM0OhmJS001DecayTimeValue : Element
    {
        internal double Operation(IHBM0OhmStandard hbm0OhmJS001Standard)
        {
            return hbm0OhmJS001Standard.DecayTimeValue;
        }
    }
}
