/*
 * Pipeline element that hands back the peak current allowed maximum held by the CDM standard.
 */
using ESDWaveformVerifier;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined;


namespace GARDENOR.WaveAppraise.Calculation.CDMJS002
{
    public class CDMJS002PeakCurrentAllowedMaximum : Element
    {

        #region Operations
        /// <summary>
        /// Only reads the property, so a null standard throws NullReferenceException.
        /// </summary>
        internal double Operation(ICDMStandard cdmJS002Standard)
        {
            return cdmJS002Standard.PeakCurrentAllowedMaximum;
        }
        #endregion // Operations
    }
}
