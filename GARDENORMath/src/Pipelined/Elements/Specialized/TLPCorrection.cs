using System;
using System.Xml.Linq;

namespace GARDENOR.Math.Pipelined.Elements.Specialized
{
    public sealed class TLPCorrection : Element
    {
        /// <summary>
        /// Corrects a TLP data point for the initial offset and loss incurred by the system (as measured by a short and open
        /// calibration).
        /// </summary>
        /// <param name="uncorrectedTLPDataPoint">The uncorrected TLP data point.</param>
        /// <param name="isPolarityPositive">Flag that indicates whether the signed polarity is positive. False indicates
        /// the signed polarity is negative.</param>
        /// <param name="isPolarityReversed">Flag that indicates whether the polarity should be the reverse of what is
        /// indicated by the setting of the isPolarityPositive setting.</param>
        /// <param name="openCircuitCorrectionPositiveTLPDataPoint">The TLP data point for open circuit calibration using a signed 
        /// polarity setting of positive.</param>
        /// <param name="shortCircuitCorrectionPositiveTLPDataPoint">The TLP data point for short circuit calibration using a signed 
        /// polarity setting of positive.</param>
        /// <param name="openCircuitCorrectionNegativeTLPDataPoint">The TLP data point for open circuit calibration using a signed 
        /// polarity setting of negative.</param>
        /// <param name="shortCircuitCorrectionNegativeTLPDataPoint">The TLP data point for short circuit calibration using a signed 
        /// polarity setting of negative.</param>
        /// <param name="voltageCalibrationFactor">A factor to apply to the final calibration of voltage.</param>
        /// <param name="currentCalibrationFactor">A factor to apply to the final calibration of current.</param>
        /// <returns>A TLP data pair adjusted for initial offset and loss (as determinted by open and short calibration).</returns>
        internal DataTypes.DataPoint Operation(
            DataTypes.DataPoint uncorrectedTLPDataPoint,
            bool isPolarityPositive,
            bool isPolarityReversed,
            DataTypes.DataPoint openCircuitCorrectionPositiveTLPDataPoint,
            DataTypes.DataPoint shortCircuitCorrectionPositiveTLPDataPoint,
            DataTypes.DataPoint openCircuitCorrectionNegativeTLPDataPoint,
            DataTypes.DataPoint shortCircuitCorrectionNegativeTLPDataPoint,
            double voltageCalibrationFactor,
            double currentCalibrationFactor)
        {
            // The effective polarity is the signed polarity flipped once when reversed, so
            // positive plus reversed selects the negative calibration points.
            var isCurrentPolarityPositive = isPolarityPositive;
            if (isPolarityReversed)
            {
                isCurrentPolarityPositive = !isCurrentPolarityPositive;
            }

            // Open and short calibration points are always taken from the same polarity, so both
            // corrections use a matched pair.
            DataTypes.DataPoint openCircuitTLPDataPointToUse = isCurrentPolarityPositive
                                      ? openCircuitCorrectionPositiveTLPDataPoint
                                      : openCircuitCorrectionNegativeTLPDataPoint;
            DataTypes.DataPoint shortCircuitTLPDataPointToUse = isCurrentPolarityPositive
                                      ? shortCircuitCorrectionPositiveTLPDataPoint
                                      : shortCircuitCorrectionNegativeTLPDataPoint;

            // Calculate and return

            return CalculateTLPCorrection(uncorrectedTLPDataPoint, openCircuitTLPDataPointToUse, shortCircuitTLPDataPointToUse, voltageCalibrationFactor, currentCalibrationFactor);
        }

        /// <summary>
        /// Removes the series drop measured on the short and the shunt leakage measured on the
        /// open, then applies the calibration factors.
        /// </summary>
        private static DataTypes.DataPoint CalculateTLPCorrection(
            DataTypes.DataPoint uncorrectedTLPDataPoint,
            DataTypes.DataPoint openCircuitCorrectionTLPDataPoint,
            DataTypes.DataPoint shortCircuitCorrectionTLPDataPoint,
            double voltageCalibrationFactor,
            double currentCalibrationFactor)
        {
            double uncorrectedVoltage = uncorrectedTLPDataPoint.X;
            double uncorrectedCurrent = uncorrectedTLPDataPoint.Y;
            double openVoltage = openCircuitCorrectionTLPDataPoint.X;
            double openCurrent = openCircuitCorrectionTLPDataPoint.Y;
            double shortVoltage = shortCircuitCorrectionTLPDataPoint.X;
            double shortCurrent = shortCircuitCorrectionTLPDataPoint.Y;
            
            // Short-circuit ratio V/I acts as a series resistance; for example a short of (2 V, 1
            // A) and a raw point of (10 V, 3 A) give 10 - 3 * 2 = 4 V before the factor. A zero
            // short current skips the correction and also the voltage factor.
            var correctedVoltage = shortCurrent != 0 ? voltageCalibrationFactor * (uncorrectedVoltage - uncorrectedCurrent * (shortVoltage / shortCurrent)) : uncorrectedVoltage;
            // Open-circuit ratio I/V acts as a leakage conductance subtracted from the current; a
            // zero open voltage returns the raw current without the current factor.
            var correctedCurrent = openVoltage != 0 ? currentCalibrationFactor * (uncorrectedCurrent - uncorrectedVoltage * (openCurrent / openVoltage)) : uncorrectedCurrent;

            return new DataTypes.DataPoint(correctedVoltage, correctedCurrent);
        }
    }
}
