/*
 * Passes the standard's RiseTimeAllowedMinimum straight through as a double pipeline output, with
 * no conversion or range check applied here.
 */
namespace GARDENOR.WaveAppraise.Calculation.HBM0OhmJS001
{
    using GARDENOR.Math.Pipelined;
    using ESDWaveformVerifier;

        public class HBM0OhmJS001RiseTimeAllowedMinimum : Element
        {
        internal double Operation(IHBM0OhmStandard hbm0OhmJS001Standard)
            {
                return hbm0OhmJS001Standard.RiseTimeAllowedMinimum;
            }
        }
}
