using System;
using System.Linq;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined.Elements.Waveform;
using Average = GARDENOR.Math.Pipelined.Elements.Waveform.Average;
using Gates = GARDENOR.Math.Pipelined.Elements.Waveform.Gates;

namespace GARDENOR.Math.Pipelined.Elements.Specialized
{
    /// <summary>
    /// Plain averaged point over one window with no saturation handling.
    /// </summary>
    public sealed class TLPDataPoint : Element
    {
        /// <summary>
        /// Provides a TLP data pair containing voltage and current averaged.
        /// </summary>
        /// <param name="voltageWaveform">The voltage waveform from absolute time 0 to the end of data.</param>
        /// <param name="currentWaveform">The current waveform from absolute time 0 to the end of data.</param>
        /// <param name="measurementWindowStart">The absolute start time of the measurement window.</param>
        /// <param name="measurementWindowStop">The absolute stop time of the measurement window.</param>
        /// <returns>A TLP data pair containing the TLP point.</returns>
        internal DataTypes.DataPoint Operation(
            DataTypes.Waveform voltageWaveform,
            DataTypes.Waveform currentWaveform,
            double measurementWindowStart,
            double measurementWindowStop)
        {
            // Voltage and current use the same absolute window so both averages come from the same
            // part of the pulse.
            var voltageGates = new Gates().Operation(voltageWaveform, measurementWindowStart, measurementWindowStop);
            var voltageAverage = new Average().Operation(voltageGates);
            var currentGates = new Gates().Operation(currentWaveform, measurementWindowStart, measurementWindowStop);
            var currentAverage = new Average().Operation(currentGates);
            return new DataTypes.DataPoint(voltageAverage, currentAverage);
        }
    }
}
