using System;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined.Elements.Waveform;

namespace GARDENOR.Math.Pipelined.Elements.Specialized
{
    /// <summary>
    /// Either way a new Waveform object is returned, so callers never receive the input instance.
    /// </summary>
    public sealed class ConditionalBesselDigitalFilter : Element
    {
        /// <summary>
        /// Conditionally applies a Bessel digital filter to improve rise time.
        /// </summary>
        /// <param name="input">The waveform to be filtered.</param>
        /// <param name="samplingFrequency">The sampling frequency used to digitize the waveform.</param>
        /// <param name="useFilter">Flag to indicate whether the filter should be used (true) or skipped (false).</param>
        /// <returns>The waveform that has had the filter applied (conditionally).</returns>
        internal DataTypes.Waveform Operation(
            DataTypes.Waveform input,
            double samplingFrequency,
            bool useFilter)
        {
            if (useFilter)
            {
                return new BesselDigitalFilter().Operation(input, samplingFrequency);
            }
            else
            {
                // Rebuilt with the same points and Y axis type when filtering is skipped.
                return new DataTypes.Waveform(input.DataPoints, input.Item2AxisType);
            }
        }
    }
}
