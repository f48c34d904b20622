/*
 * Builds a TLP voltage-current point from a voltage waveform and a current waveform whose current
 * is read in two windows: the measurement window and the same window shifted by the edge
 * separation. The static calculation gates and averages each window and tests the gated data for
 * saturation. If exactly one quantity is saturated, it replaces that quantity with an estimate
 * from the pulse voltage and the other quantity. Operation sums the two currents, while the
 * components element returns them separately.
 */
using System;
using System.Linq;
using GARDENOR.Math.DataTypes;

namespace GARDENOR.Math.Pipelined.Elements.Specialized
{
    public sealed class TLPCurrentTDRSDataPointWithSaturationDetection : Element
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
            var correctedComponents = CalculateTLPCurrentTDRSDataPointComponentsWithSaturationDetection(voltageWaveform, currentWaveform, measurementWindowStart, measurementWindowStop, currentWaveformEdgeSeparation, voltageWaveformPercentOfScopeVerticalRange, currentWaveformPercentOfScopeVerticalRange, signedTLPPulseVoltage);
            // X is the voltage, which may be estimated; Y is the sum of the two current windows.
            return new DataTypes.DataPoint(correctedComponents.Item1, correctedComponents.Item2 + correctedComponents.Item3);
        }

        internal static Tuple<double, double, double> CalculateTLPCurrentTDRSDataPointComponentsWithSaturationDetection(DataTypes.Waveform voltageWaveform, DataTypes.Waveform currentWaveform, double measurementWindowStart, double measurementWindowStop, double currentWaveformEdgeSeparation, double voltageWaveformPercentOfScopeVerticalRange, double currentWaveformPercentOfScopeVerticalRange, double signedTLPPulseVoltage)
        {
            // This is the threshold on the fraction of the vertical range the waveform spans; at
            // or above 0.85, IsSaturated also checks the gated samples for flatness.
            const double kDefaultPercentToBeDeclaredSaturated = 0.85;

            var voltageGates = new Pipelined.Elements.Waveform.Gates().Operation(voltageWaveform, measurementWindowStart, measurementWindowStop);
            var voltageAverage = new Pipelined.Elements.Waveform.Average().Operation(voltageGates);
            var isVoltageSaturated = IsSaturated(voltageGates, voltageWaveformPercentOfScopeVerticalRange, kDefaultPercentToBeDeclaredSaturated);

            var currentGates = new Pipelined.Elements.Waveform.Gates().Operation(currentWaveform, measurementWindowStart, measurementWindowStop);
            var currentAverage = new Pipelined.Elements.Waveform.Average().Operation(currentGates);
            var isCurrentSaturated = IsSaturated(currentGates, currentWaveformPercentOfScopeVerticalRange, kDefaultPercentToBeDeclaredSaturated);

            // The second current window is the measurement window moved by the edge separation.
            var currentGates2 = new Pipelined.Elements.Waveform.Gates().Operation(currentWaveform, measurementWindowStart + currentWaveformEdgeSeparation, measurementWindowStop + currentWaveformEdgeSeparation);
            var currentAverage2 = new Pipelined.Elements.Waveform.Average().Operation(currentGates2);
            
            // The second window is tested only when the first was not saturated, so saturation in
            // either window marks the current as saturated.
            if (!isCurrentSaturated)
            {
                isCurrentSaturated = IsSaturated(currentGates2, currentWaveformPercentOfScopeVerticalRange, kDefaultPercentToBeDeclaredSaturated);
            }
                
            if (isVoltageSaturated && isCurrentSaturated)
            {
                // When both are saturated nothing is recomputed, and the measured averages are
                // returned unchanged.
                Logger.Debug("Both Voltage and Current waveforms were saturated, data will be invalid. Percent of vertical range occupied by voltage waveform was " + voltageWaveformPercentOfScopeVerticalRange + ", Percent of vertical range occupied by current waveform was " + currentWaveformPercentOfScopeVerticalRange + ", TLP pulse voltage is " + signedTLPPulseVoltage);
            }
            else if (isVoltageSaturated)
            {
                // Voltage becomes the pulse voltage minus 50 times the summed current. Example: a
                // 100 V pulse with currents of 0.6 and 0.2 gives 100 − 0.8·50 = 60.
                voltageAverage = signedTLPPulseVoltage - ((currentAverage + currentAverage2) * 50);
                Logger.Debug("Voltage waveform was saturated, calculating from current measurement instead. Percent of vertical range occupied by voltage waveform was " + voltageWaveformPercentOfScopeVerticalRange + ", TLP pulse voltage is " + signedTLPPulseVoltage);
            }
            else if (isCurrentSaturated)
            {
                // The first current is set to pulse/100, and the second takes the rest so that
                // their sum equals (pulse − voltage)/50. Example: pulse 100 and voltage 40 give 1
                // and 1.2 − 1 = 0.2.
                currentAverage = signedTLPPulseVoltage / 100;
                currentAverage2 = ((signedTLPPulseVoltage - (voltageAverage)) / 50) - currentAverage;
                Logger.Debug("Current waveform was saturated, calculating from voltage measurement instead. Percent of vertical range occupied by current waveform was " + currentWaveformPercentOfScopeVerticalRange + ", TLP pulse voltage is " + signedTLPPulseVoltage);
            }
            
            return new Tuple<double, double, double>(voltageAverage, currentAverage, currentAverage2);
        }

        /// <summary>
        /// Returns true only when the range fraction reaches the threshold, the waveform has at
        /// least one sample, and every sample's Y equals the first one. An empty waveform is never
        /// saturated.
        /// </summary>
        static bool IsSaturated(DataTypes.Waveform waveform, double percentOfScopeVerticalRange, double percentToBeDeclaredSaturated)
        {
            if (percentOfScopeVerticalRange >= percentToBeDeclaredSaturated)
            {
                if (waveform.DataPoints.Any())
                {
                    var firstValue = waveform.DataPoints.First().Item2;

                    foreach (var x in waveform.DataPoints)
                    {
                        if (firstValue != x.Item2)
                        {
                            return false;
                        }
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
