/*
 * Pipeline element that copies the undershoot point of a CDM standard into a new DataPoint.
 */
using ESDWaveformVerifier;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined;


namespace GARDENOR.WaveAppraise.Calculation.CDMJS002
{
    public class CDMJS002UndershootDataPoint : Element
    {

        #region Operations
        /// <summary>
        /// Reads the standard's point once for X and once for Y, then returns a separate DataPoint
        /// instance.
        /// </summary>
        internal DataPoint Operation(ICDMStandard cdmJS002Standard)
        {
            return new DataPoint(cdmJS002Standard.UndershootDataPoint.X, cdmJS002Standard.UndershootDataPoint.Y);
        }
        #endregion // Operations
    }
}
