/*
 * Pipeline element reporting whether the CDM standard marks its rise time check as passing.
 */
using ESDWaveformVerifier;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined;


namespace GARDENOR.WaveAppraise.Calculation.CDMJS002
{
    public class CDMJS002RiseTimeIsPassing : Element
    {
        #region Operations
        /// <summary>
        /// Returns the stored flag, so no pass or fail decision is made here.
        /// </summary>
        internal bool Operation(ICDMStandard cdmJS002Standard)
        {
            return cdmJS002Standard.RiseTimeIsPassing;
        }
        #endregion // Operations

    }
}
