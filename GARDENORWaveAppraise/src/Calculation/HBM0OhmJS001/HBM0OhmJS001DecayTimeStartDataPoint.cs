namespace GARDENOR.WaveAppraise.Calculation.HBM0OhmJS001
{
    using GARDENOR.Math.DataTypes;
    using GARDENOR.Math.Pipelined;
    using ESDWaveformVerifier;

    public class HBM0OhmJS001DecayTimeStartDataPoint : Element
    {
        /// <summary>
        /// Copies X and Y into a new GARDENOR DataPoint, so callers never hold the verifier's own
        /// point type.
        /// </summary>
        internal DataPoint Operation(IHBM0OhmStandard hbm0OhmJS001Standard)
        {
            return new DataPoint(hbm0OhmJS001Standard.DecayTimeStartDataPoint.X, hbm0OhmJS001Standard.DecayTimeStartDataPoint.Y);
        }
    }
}
