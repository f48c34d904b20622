/*
 * Pipeline element that copies the full-width-half-max start point of a CDM standard into a new
 * DataPoint.
 */
using ESDWaveformVerifier;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined;


namespace GARDENOR.WaveAppraise.Calculation.CDMJS002
{
    public class CDMJS002FullWidthHalfMaxStartDataPoint : Element
    {

        #region Operations
        /// <summary>
        /// Builds a fresh DataPoint from the X and Y of the standard's point instead of handing out
        /// that point itself.
        /// </summary>
        internal DataPoint Operation(ICDMStandard cdmJS002Standard)
        {
            return new DataPoint(cdmJS002Standard.FullWidthHalfMaxStartDataPoint.X, cdmJS002Standard.FullWidthHalfMaxStartDataPoint.Y);
        }
        #endregion // Operations

    }
}
