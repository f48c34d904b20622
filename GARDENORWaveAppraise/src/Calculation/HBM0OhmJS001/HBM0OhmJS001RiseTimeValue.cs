/*
 * Forwards the measured RiseTimeValue from the standard as a double output, unchanged by this
 * element.
 */
namespace GARDENOR.WaveAppraise.Calculation.HBM0OhmJS001
{
    using ESDWaveformVerifier;
    using GARDENOR.Math.Pipelined;

  public class HBM0OhmJS001RiseTimeValue : Element
  {
      internal double Operation(IHBM0OhmStandard hbm0OhmJS001Standard)
      {
          return hbm0OhmJS001Standard.RiseTimeValue;
      }
    }
}
