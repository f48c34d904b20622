/*
 * Builds a TLP point in which voltage and current are each read in two windows: the measurement
 * window and a copy shifted by that quantity's own edge separation. The static calculation decides
 * saturation from the range fractions alone and gates and averages all four windows. If only one
 * quantity is saturated, it rebuilds that quantity's two components from the pulse voltage and the
 * other quantity's sum. Operation adds each pair, while the components elements return the pairs
 * separately.
 */
using System;
using GARDENOR.Math.DataTypes;

namespace GARDENOR.Math.Pipelined.Elements.Specialized
{
    public sealed class TLPTDRSDataPointWithSaturationDetection : Element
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
            var correctedComponents = CalculateTLPTDRSDataPointComponentsWithSaturationDetection(voltageWaveform, currentWaveform, measurementWindowStart, measurementWindowStop, voltageWaveformEdgeSeparation, currentWaveformEdgeSeparation, voltageWaveformPercentOfScopeVerticalRange, currentWaveformPercentOfScopeVerticalRange, signedTLPPulseVoltage);
            // X sums the two voltage components, and Y sums the two current components.
            return new DataTypes.DataPoint(correctedComponents.Item1 + correctedComponents.Item2, correctedComponents.Item3 + correctedComponents.Item4);
        }

        internal static Tuple<double, double, double, double> CalculateTLPTDRSDataPointComponentsWithSaturationDetection(DataTypes.Waveform voltageWaveform, DataTypes.Waveform currentWaveform, double measurementWindowStart, double measurementWindowStop, double voltageWaveformEdgeSeparation, double currentWaveformEdgeSeparation, double voltageWaveformPercentOfScopeVerticalRange, double currentWaveformPercentOfScopeVerticalRange, double signedTLPPulseVoltage)
        {
            const double kDefaultPercentToBeDeclaredSaturated = 0.85;
            // Saturation here uses a strict > on the range fraction and never inspects samples, so
            // a fraction of exactly 0.85 does not count as saturated.
            var isVoltageSaturated = voltageWaveformPercentOfScopeVerticalRange > kDefaultPercentToBeDeclaredSaturated;
            var isCurrentSaturated = currentWaveformPercentOfScopeVerticalRange > kDefaultPercentToBeDeclaredSaturated;

            var voltageGates = new Pipelined.Elements.Waveform.Gates().Operation(voltageWaveform, measurementWindowStart, measurementWindowStop);
            var voltageAverage = new Pipelined.Elements.Waveform.Average().Operation(voltageGates);
            var voltageGates2 = new Pipelined.Elements.Waveform.Gates().Operation(voltageWaveform, measurementWindowStart + voltageWaveformEdgeSeparation, measurementWindowStop + voltageWaveformEdgeSeparation);
            var voltageAverage2 = new Pipelined.Elements.Waveform.Average().Operation(voltageGates2);
            var currentGates = new Pipelined.Elements.Waveform.Gates().Operation(currentWaveform, measurementWindowStart, measurementWindowStop);
            var currentAverage = new Pipelined.Elements.Waveform.Average().Operation(currentGates);
            var currentGates2 = new Pipelined.Elements.Waveform.Gates().Operation(currentWaveform, measurementWindowStart + currentWaveformEdgeSeparation, measurementWindowStop + currentWaveformEdgeSeparation);
            var currentAverage2 = new Pipelined.Elements.Waveform.Average().Operation(currentGates2);
            // When both are saturated, all four measured averages are returned unchanged.
            if (isVoltageSaturated && isCurrentSaturated)
            {
                Logger.Debug("Both Voltage and Current waveforms were saturated, data will be invalid. Percent of vertical range occupied by voltage waveform was " + voltageWaveformPercentOfScopeVerticalRange + ", Percent of vertical range occupied by current waveform was " + currentWaveformPercentOfScopeVerticalRange + ", TLP pulse voltage is " + signedTLPPulseVoltage);
            }
            else if (isVoltageSaturated)
            {
                // The first voltage is half the pulse, and the second takes the rest so that the
                // sum equals pulse − 50·total current. Example: a 100 V pulse with currents 0.6 +
                // 0.2 gives 50 and 100 − 40 − 50 = 10, a sum of 60.
                voltageAverage = signedTLPPulseVoltage / 2;
                voltageAverage2 = signedTLPPulseVoltage - ((currentAverage + currentAverage2) * 50) - voltageAverage;
                Logger.Debug("Voltage waveform was saturated, calculating from current measurement instead. Percent of vertical range occupied by voltage waveform was " + voltageWaveformPercentOfScopeVerticalRange + ", TLP pulse voltage is " + signedTLPPulseVoltage);
            }
            else if (isCurrentSaturated)
            {
                // The first current is pulse/100, and the second makes the sum equal (pulse −
                // total voltage)/50. Example: a 100 V pulse with voltages 30 + 10 gives 1 and
                // 60/50 − 1 = 0.2.
                currentAverage = signedTLPPulseVoltage / 100;
                currentAverage2 = ((signedTLPPulseVoltage - (voltageAverage + voltageAverage2)) / 50) - currentAverage;
                Logger.Debug("Current waveform was saturated, calculating from voltage measurement instead. Percent of vertical range occupied by current waveform was " + currentWaveformPercentOfScopeVerticalRange + ", TLP pulse voltage is " + signedTLPPulseVoltage);
            }

            // The tuple order is voltage, shifted voltage, current, shifted current; the
            // components elements read their items by this order.
            return new Tuple<double, double, double, double>(voltageAverage, voltageAverage2, currentAverage, currentAverage2);
        }

        static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
