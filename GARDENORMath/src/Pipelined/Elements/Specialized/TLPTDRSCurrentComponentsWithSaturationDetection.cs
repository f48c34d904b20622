/*
 * Runs the shared four-component calculation in TLPTDRSDataPointWithSaturationDetection and
 * returns the two current averages as a point. X comes from the measurement window, and Y from the
 * window shifted by the current edge separation.
 */
using System;
using GARDENOR.Math.DataTypes;

namespace GARDENOR.Math.Pipelined.Elements.Specialized
{
    public sealed class TLPTDRSCurrentComponentsWithSaturationDetection : Element
    {
        internal DataTypes.DataPoint Operation(
            DataTypes.Waveform voltageWaveform,
            DataTypes.Waveform currentWaveform,
            double measurementWindowStart,
            double measurementWindowStop,
            double voltageWaveformEdgeSeparation,
            double currentWaveformEdgeSeparation,
            double voltageWaveformPercentOfScopeVerticalRange,
            double currentWaveformPercentOfScopeVerticalRange,
            double signedTLPPulseVoltage)
        {
            var correctedComponents = TLPTDRSDataPointWithSaturationDetection.CalculateTLPTDRSDataPointComponentsWithSaturationDetection(voltageWaveform, currentWaveform, measurementWindowStart, measurementWindowStop, voltageWaveformEdgeSeparation, currentWaveformEdgeSeparation, voltageWaveformPercentOfScopeVerticalRange, currentWaveformPercentOfScopeVerticalRange, signedTLPPulseVoltage);
            // Items 1 and 2, the voltage components, are discarded. If saturation was detected,
            // the currents may be estimates derived from the pulse voltage.
            return new DataTypes.DataPoint(correctedComponents.Item3, correctedComponents.Item4);
        }
    }
}
