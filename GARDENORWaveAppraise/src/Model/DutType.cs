/*
 * DUT kinds with fixed numbers and Description text, e.g. Resistor500Ohm is stored as 3 and
 * described as 500 Ω.
 */
using System.ComponentModel;

namespace GARDENOR.WaveAppraise.Model
{
    public enum DUTType
    {
        /// <summary>
        /// Zero, so an unset value reads as Unknown.
        /// </summary>
        [Description("Unknown DUT")]
        Unknown = 0,

        [Description("Large Target")]
        LargeTarget = 1,

        [Description("Short (0 Ω)")]
        Resistor0Ohm = 2,

        [Description("500 Ω")]
        Resistor500Ohm = 3,

        [Description("Small Target")]
        SmallTarget = 4
    }
}
