/*
 * Pipeline element that copies the rise time end point of a CDM standard into a new DataPoint.
 */
using ESDWaveformVerifier;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined;


namespace GARDENOR.WaveAppraise.Calculation.CDMJS002
{
    public class CDMJS002RiseTimeEndDataPoint : Element
    {

        #region Operations
        /// <summary>
        /// Reads the standard's point once for X and once for Y, then returns a separate DataPoint
        /// instance.
        /// </summary>
        internal DataPoint Operation(ICDMStandard cdmJS002Standard)
        {
            return new DataPoint(cdmJS002Standard.RiseTimeEndDataPoint.X, cdmJS002Standard.RiseTimeEndDataPoint.Y);
        }
        #endregion // Operations
    }
}
