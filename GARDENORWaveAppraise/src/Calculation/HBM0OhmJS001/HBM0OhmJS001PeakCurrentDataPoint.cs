namespace GARDENOR.WaveAppraise.Calculation.HBM0OhmJS001
{
    using ESDWaveformVerifier;
    using GARDENOR.Math.DataTypes;
    using GARDENOR.Math.Pipelined;

      public class HBM0OhmJS001PeakCurrentDataPoint : Element
      {
          /// <summary>
          /// Copies X and Y into a new GARDENOR DataPoint, so the output type stays in the
          /// pipeline's own math types.
          /// </summary>
          internal DataPoint Operation(IHBM0OhmStandard hbm0OhmJS001Standard)
          {
              return new DataPoint(hbm0OhmJS001Standard.PeakCurrentDataPoint.X, hbm0OhmJS001Standard.PeakCurrentDataPoint.Y);
          }
    }
}
