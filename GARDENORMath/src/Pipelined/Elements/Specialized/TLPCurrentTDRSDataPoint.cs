using System;
using System.Linq;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined.Elements.Waveform;
using Average = GARDENOR.Math.Pipelined.Elements.Waveform.Average;
using Gates = GARDENOR.Math.Pipelined.Elements.Waveform.Gates;

namespace GARDENOR.Math.Pipelined.Elements.Specialized
{
    /// <summary>
    /// Builds a point whose current is the sum of the averages in the main window and in a window
    /// shifted by the edge separation.
    /// </summary>
    public sealed class TLPCurrentTDRSDataPoint : Element
    {
        /// <summary>
        /// Provides a TLP dat point using a current TLP pulse and a TDRS (Time Domain Reflectometry) pulse.
        /// </summary>
        /// <param name="voltageWaveform">The voltage waveform from absolute time 0 to the end of data.</param>
        /// <param name="currentWaveform">The current waveform from absolute time 0 to the end of data, where the current Gates
        /// contain data from both the TLP and TDRS pulses.</param>
        /// <param name="measurementWindowStart">The absolute start time of the TLP pulse measurement window.</param>
        /// <param name="measurementWindowStop">The absolute stop time of the TLP pulse measurement window.</param>
        /// <param name="currentWaveformEdgeSeparation">The absolute time delay between the TLP pulse measurement window and the 
        /// TDRS pulse measurement window.</param>
        /// <returns>A TLP data pair containing the TLP / TDR TLP point.</returns>
        internal DataTypes.DataPoint Operation(
            DataTypes.Waveform voltageWaveform,
            DataTypes.Waveform currentWaveform,
            double measurementWindowStart,
            double measurementWindowStop,
            double currentWaveformEdgeSeparation)
        {
            var voltageGates = new Gates().Operation(voltageWaveform, measurementWindowStart, measurementWindowStop);
            var voltageAverage = new Average().Operation(voltageGates);
            var currentGates = new Gates().Operation(currentWaveform, measurementWindowStart, measurementWindowStop);
            var currentAverage = new Average().Operation(currentGates);
            // The second window keeps the same width as the first, shifted later by
            // currentWaveformEdgeSeparation.
            var currentGates2 = new Gates().Operation(currentWaveform, measurementWindowStart + currentWaveformEdgeSeparation, measurementWindowStop + currentWaveformEdgeSeparation);
            var currentAverage2 = new Average().Operation(currentGates2);
            // Only current is summed; voltage comes from the main window alone.
            var currentAverageSummed = currentAverage + currentAverage2;
            return new DataTypes.DataPoint(voltageAverage, currentAverageSummed);
        }
    }
}
