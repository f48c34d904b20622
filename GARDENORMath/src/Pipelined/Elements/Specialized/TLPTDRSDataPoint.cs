using System;
using System.Linq;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined.Elements.Waveform;
using Average = GARDENOR.Math.Pipelined.Elements.Waveform.Average;
using Gates = GARDENOR.Math.Pipelined.Elements.Waveform.Gates;

namespace GARDENOR.Math.Pipelined.Elements.Specialized
{
    /// <summary>
    /// Sums main and delayed window averages for both voltage and current, each with its own edge
    /// separation.
    /// </summary>
    public sealed class TLPTDRSDataPoint : Element
    {
        /// <summary>
        /// Provides a TLP dat point using a current TLP pulse and a TDRS (Time Domain Reflectometry) pulse.
        /// </summary>
        /// <param name="voltageWaveform">The voltage waveform from absolute time 0 to the end of data.</param>
        /// <param name="currentWaveform">The current waveform from absolute time 0 to the end of data.</param>
        /// <param name="measurementWindowStart">The absolute start time of the TLP pulse measurement window.</param>
        /// <param name="measurementWindowStop">The absolute stop time of the TLP pulse measurement window.</param>
        /// <param name="voltageWaveformEdgeSeparation">The absolute time delay between the TLP pulse measurement window and the 
        /// TDRS pulse voltage measurement window.</param>
        /// <param name="currentWaveformEdgeSeparation">The absolute time delay between the TLP pulse measurement window and the 
        /// TDRS pulse current measurement window.</param>
        /// <returns>A summation of the TLP and TML point.</returns>
        internal DataTypes.DataPoint Operation(
            DataTypes.Waveform voltageWaveform,
            DataTypes.Waveform currentWaveform,
            double measurementWindowStart,
            double measurementWindowStop,
            double voltageWaveformEdgeSeparation,
            double currentWaveformEdgeSeparation)
        {
            var voltageGates = new Gates().Operation(voltageWaveform, measurementWindowStart, measurementWindowStop);
            var voltageAverage = new Average().Operation(voltageGates);
            // The delayed voltage window uses voltageWaveformEdgeSeparation, which may differ from
            // the current one.
            var voltageGates2 = new Gates().Operation(voltageWaveform, measurementWindowStart + voltageWaveformEdgeSeparation, measurementWindowStop + voltageWaveformEdgeSeparation);
            var voltageAverage2 = new Average().Operation(voltageGates2);
            var voltageAverageSummed = voltageAverage + voltageAverage2;
            var currentGates = new Gates().Operation(currentWaveform, measurementWindowStart, measurementWindowStop);
            var currentAverage = new Average().Operation(currentGates);
            var currentGates2 = new Gates().Operation(currentWaveform, measurementWindowStart + currentWaveformEdgeSeparation, measurementWindowStop + currentWaveformEdgeSeparation);
            var currentAverage2 = new Average().Operation(currentGates2);
            var currentAverageSummed = currentAverage + currentAverage2;
            // Both axes are sums, so each comes from two windows of the same width.
            return new DataTypes.DataPoint(voltageAverageSummed, currentAverageSummed);
        }
    }
}
