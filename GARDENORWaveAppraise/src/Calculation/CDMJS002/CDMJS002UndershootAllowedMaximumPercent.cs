/*
 * Pipeline element that hands back the undershoot allowed maximum, as a percent, held by the CDM
 * standard.
 */
using ESDWaveformVerifier;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined;


namespace GARDENOR.WaveAppraise.Calculation.CDMJS002
{
    public class CDMJS002UndershootAllowedMaximumPercent : Element
    {

        #region Operations
        /// <summary>
        /// Only reads the property, so a null standard throws NullReferenceException.
        /// </summary>
        internal double Operation(ICDMStandard cdmJS002Standard)
        {
            return cdmJS002Standard.UndershootAllowedMaximumPercent;
        }
        #endregion // Operations

    }
}
