/*
 * Runs the shared four-component calculation in TLPTDRSDataPointWithSaturationDetection and
 * returns the two voltage averages as a point. X comes from the measurement window, and Y from the
 * window shifted by the voltage edge separation.
 */
using GARDENOR.Math.DataTypes;

namespace GARDENOR.Math.Pipelined.Elements.Specialized
{
    public sealed class TLPTDRSVoltageComponentsWithSaturationDetection : Element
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
            // Items 3 and 4, the current components, are discarded. If voltage saturation was
            // detected, the voltages may be estimates derived from the pulse voltage.
            return new DataTypes.DataPoint(correctedComponents.Item1, correctedComponents.Item2);
        }
    }
}
