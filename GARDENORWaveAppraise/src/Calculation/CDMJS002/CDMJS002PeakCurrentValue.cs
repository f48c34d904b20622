/*
 * Pipeline element that hands back the peak current value held by the CDM standard.
 */
using ESDWaveformVerifier;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined;


namespace GARDENOR.WaveAppraise.Calculation.CDMJS002
{
    public class CDMJS002PeakCurrentValue : Element
    {
        #region Operations
        /// <summary>
        /// Only reads the property, so a null standard throws NullReferenceException.
        /// </summary>
        internal double Operation(ICDMStandard cdmJS002Standard)
        {
            return cdmJS002Standard.PeakCurrentValue;
        }
        #endregion // Operations
    }
}
