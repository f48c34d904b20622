/*
 * Pipeline element that hands back the rise time value held by the CDM standard.
 */
using ESDWaveformVerifier;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined;


namespace GARDENOR.WaveAppraise.Calculation.CDMJS002
{
    public class CDMJS002RiseTimeValue : Element
    {
        #region Operations
        /// <summary>
        /// Only reads the property, so a null standard throws.
        /// </summary>
        internal double Operation(ICDMStandard cdmJS002Standard)
        {
            return cdmJS002Standard.RiseTimeValue;
        }
        #endregion // Operations
    }
}
