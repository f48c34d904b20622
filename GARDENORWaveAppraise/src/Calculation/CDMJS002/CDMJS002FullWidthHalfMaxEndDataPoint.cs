/*
 * Pipeline element that copies the full-width-half-max end point of a CDM standard into a new
 * DataPoint.
 */
using ESDWaveformVerifier;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined;


namespace GARDENOR.WaveAppraise.Calculation.CDMJS002
{
    public class CDMJS002FullWidthHalfMaxEndDataPoint : Element
    {

        #region Operations
        /// <summary>
        /// Reads the standard's point twice, once for X and once for Y, and returns a new instance
        /// rather than the stored point.
        /// </summary>
        internal DataPoint Operation(ICDMStandard cdmJS002Standard)
        {
            return new DataPoint(cdmJS002Standard.FullWidthHalfMaxEndDataPoint.X, cdmJS002Standard.FullWidthHalfMaxEndDataPoint.Y);
        }
        #endregion // Operations
    }
}
