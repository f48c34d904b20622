namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using GARDENOR.Math.DataTypes;
    using GARDENOR.Math.Extensions;

    /// <summary>
    /// Returns the last datapoint at the given Y threshold
    /// </summary>
    public sealed class LastDataPointAtYThreshold : Element
    {
        /// <summary>
        /// Same as the first-crossing search, but scans from the last sample backward.
        /// </summary>
        internal DataPoint Operation(DataTypes.Waveform input, double threshold)
        {
            return FirstDataPointAtYThreshold.DataPointAtThreshold(input, threshold, false);
        }
    }
}
