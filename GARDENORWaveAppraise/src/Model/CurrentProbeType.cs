/*
 * Current probe kinds with fixed numbers and Description text, e.g. CT1 is stored as 2 and
 * described as CT-1.
 */
using System.ComponentModel;

namespace GARDENOR.WaveAppraise.Model
{
    public enum CurrentProbeType
    {
        /// <summary>
        /// Zero, so an unset value reads as Unknown.
        /// </summary>
        [Description("Unknown")]
        Unknown = 0,

        [Description("CDM")]
        CDM = 1,

        [Description("CT-1")]
        CT1 = 2,

        [Description("CT-2")]
        CT2 = 3,

        [Description("CT-6")]
        CT6 = 4,

        [Description("Ground-Current")]
        GroundCurrent = 5
    }
}
