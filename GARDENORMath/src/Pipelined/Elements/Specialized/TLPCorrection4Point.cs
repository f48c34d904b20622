/*
 * Operation chooses the positive or negative open-circuit calibration point from the effective
 * polarity. It then hands that point to the static calculation, which returns the corrected
 * (voltage, current) point.
 */
using System;
using System.Xml.Linq;
using GARDENOR.Math.DataTypes;

namespace GARDENOR.Math.Pipelined.Elements.Specialized
{
    /// <summary>
    /// Variant that corrects only current from the open calibration; voltage is only scaled by its
    /// calibration factor.
    /// </summary>
    public sealed class TLPCorrection4Point : Element
    {
        internal DataTypes.DataPoint Operation(
            DataTypes.DataPoint uncorrectedTLPDataPoint,
            bool isPolarityPositive,
            bool isPolarityReversed,
            DataTypes.DataPoint openCircuitCorrectionPositiveTLPDataPoint,
            DataTypes.DataPoint openCircuitCorrectionNegativeTLPDataPoint,
            double voltageCalibrationFactor,
            double currentCalibrationFactor)
        {
            // A reversal flips the requested polarity, so positive combined with reversed selects
            // the negative calibration point.
            var isCurrentPolarityPositive = isPolarityPositive;
            if (isPolarityReversed)
            {
                isCurrentPolarityPositive = !isCurrentPolarityPositive;
            }
            DataTypes.DataPoint openCircuitTLPDataPointToUse = isCurrentPolarityPositive
                                      ? openCircuitCorrectionPositiveTLPDataPoint
                                      : openCircuitCorrectionNegativeTLPDataPoint;
            return CalculateTLPCorrection4Point(uncorrectedTLPDataPoint, openCircuitTLPDataPointToUse, voltageCalibrationFactor, currentCalibrationFactor);
        }

        private static DataTypes.DataPoint CalculateTLPCorrection4Point(
            DataTypes.DataPoint uncorrectedTLPDataPoint,
            DataTypes.DataPoint openCircuitCorrectionTLPDataPoint,
            double voltageCalibrationFactor,
            double currentCalibrationFactor)
        {
            double uncorrectedVoltage = uncorrectedTLPDataPoint.X;
            double uncorrectedCurrent = uncorrectedTLPDataPoint.Y;
            double openVoltage = openCircuitCorrectionTLPDataPoint.X;
            double openCurrent = openCircuitCorrectionTLPDataPoint.Y;

            // The open point's current-to-voltage ratio, multiplied by the measured voltage, is
            // subtracted from the current before scaling. Example: open point (10, 0.01), measured
            // point (20, 0.5) and factor 1 give 0.5 − 20·0.001 = 0.48. When the open voltage is 0,
            // the raw current is returned and the factor is not applied.
            var correctedCurrent = openVoltage != 0 ? currentCalibrationFactor * (uncorrectedCurrent - uncorrectedVoltage * (openCurrent / openVoltage)) : uncorrectedCurrent;
            // Voltage is scaled by its factor even when the current branch skipped its own factor.
            return new DataTypes.DataPoint(voltageCalibrationFactor * uncorrectedVoltage, correctedCurrent);
        }
    }
}
