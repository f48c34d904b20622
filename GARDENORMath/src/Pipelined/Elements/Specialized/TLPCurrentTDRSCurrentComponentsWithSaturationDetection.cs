/*
 * Runs the shared saturation-aware calculation in TLPCurrentTDRSDataPointWithSaturationDetection
 * and returns its two current components as a point. X is the current averaged over the
 * measurement window, and Y is the current averaged over that window shifted by the edge
 * separation.
 */
using System;
using GARDENOR.Math.DataTypes;

namespace GARDENOR.Math.Pipelined.Elements.Specialized
{
    public sealed class TLPCurrentTDRSCurrentComponentsWithSaturationDetection : Element
    {
        internal DataTypes.DataPoint Operation(
            DataTypes.Waveform voltageWaveform,
            DataTypes.Waveform currentWaveform,
            double measurementWindowStart,
            double measurementWindowStop,
            double currentWaveformEdgeSeparation,
            double voltageWaveformPercentOfScopeVerticalRange,
            double currentWaveformPercentOfScopeVerticalRange,
            double signedTLPPulseVoltage)
        {
            var correctedComponents = TLPCurrentTDRSDataPointWithSaturationDetection.CalculateTLPCurrentTDRSDataPointComponentsWithSaturationDetection(voltageWaveform, currentWaveform, measurementWindowStart, measurementWindowStop, currentWaveformEdgeSeparation, voltageWaveformPercentOfScopeVerticalRange, currentWaveformPercentOfScopeVerticalRange, signedTLPPulseVoltage);
            // Item1, the voltage, is discarded. Either current may already have been replaced by
            // an estimate from the pulse voltage if current saturation was detected.
            return new DataTypes.DataPoint(correctedComponents.Item2, correctedComponents.Item3);
        }
    }
}
