/*
 * Averages voltage and current over one measurement window. If the caller flags exactly one of
 * them as saturated and allows recalculation, that value is replaced by an estimate from the
 * signed pulse voltage and the other average. Saturation arrives here as caller flags and is not
 * detected from the data.
 */
using System;
using GARDENOR.Math.DataTypes;

namespace GARDENOR.Math.Pipelined.Elements.Specialized
{
    public sealed class TLPDataPointWithSaturationDetection : Element
    {
        internal DataTypes.DataPoint Operation(
            DataTypes.Waveform voltageWaveform,
            DataTypes.Waveform currentWaveform,
            double measurementWindowStart,
            double measurementWindowStop,
            bool voltageSaturated,
            bool currentSaturated,
            bool calculateIfSaturated,
            double signedTLPPulseVoltage)
        {
            var voltageGates = new Pipelined.Elements.Waveform.Gates().Operation(voltageWaveform, measurementWindowStart, measurementWindowStop);
            var voltageAverage = new Pipelined.Elements.Waveform.Average().Operation(voltageGates);
            var currentGates = new Pipelined.Elements.Waveform.Gates().Operation(currentWaveform, measurementWindowStart, measurementWindowStop);
            var currentAverage = new Pipelined.Elements.Waveform.Average().Operation(currentGates);
            // When both are flagged, the measured averages are returned unchanged and only a debug
            // message is logged.
            if (voltageSaturated && currentSaturated)
            {                
                Logger.Debug("Both Voltage and Current waveforms were saturated, data will be invalid.");
            }
            else if (voltageSaturated)
            {
                if (calculateIfSaturated)
                {
                    // Example: a 100 V pulse with current 0.8 gives 100 − 0.8·50 = 60.
                    voltageAverage = signedTLPPulseVoltage - (currentAverage * 50);
                    Logger.Debug("Voltage waveform was saturated, calculating from current measurement instead. TLP pulse voltage is " + signedTLPPulseVoltage);
                }
                else
                {
                    // With recalculation disabled, the saturated average is kept exactly as
                    // measured.
                    Logger.Debug("Voltage waveform was saturated, but flag to calculate from Current measurement is disabled.");
                }
            }
            else if (currentSaturated)
            {
                if (calculateIfSaturated)
                {
                    // This is the inverse of the voltage estimate: a 100 V pulse with 60 measured
                    // gives (100 − 60)/50 = 0.8.
                    currentAverage = (signedTLPPulseVoltage - voltageAverage) / 50;
                    Logger.Debug("Current waveform was saturated, calculating from voltage measurement instead. TLP pulse voltage is " + signedTLPPulseVoltage);
                }
                else
                {
                    Logger.Debug("Current waveform was saturated, but flag to calculate from Voltage measurement is disabled.");
                }
            }
            return new DataTypes.DataPoint(voltageAverage, currentAverage);            
        }

        /// <summary>
        /// Each class has its own logger, named after the declaring type.
        /// </summary>
        static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
