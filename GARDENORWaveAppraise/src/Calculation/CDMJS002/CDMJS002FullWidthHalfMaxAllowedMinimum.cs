/*
 * Pipeline element that hands back the full-width-half-max allowed minimum stored on the CDM
 * standard it is given.
 */
using ESDWaveformVerifier;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined;


namespace GARDENOR.WaveAppraise.Calculation.CDMJS002
{
    public class CDMJS002FullWidthHalfMaxAllowedMinimum : Element
    {

        #region Operations
        /// <summary>
        /// Only reads the property, so a null standard throws NullReferenceException.
        /// </summary>
        internal double Operation(ICDMStandard cdmJS002Standard)
        {
            return cdmJS002Standard.FullWidthHalfMaxAllowedMinimum;
        }
        #endregion // Operations
    }
}
