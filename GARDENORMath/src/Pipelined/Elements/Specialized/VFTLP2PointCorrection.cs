/*
 * Combines incident and reflected readings into one corrected voltage-current point. Each of the
 * four readings is multiplied by its calibration factor and its high-frequency attenuation, and
 * the incident and reflected products are then added for each quantity.
 */
using System;
using System.Linq;
using GARDENOR.Math.DataTypes;

namespace GARDENOR.Math.Pipelined.Elements.Specialized
{
    public sealed class VFTLP2PointCorrection : Element
    {
        internal DataTypes.DataPoint Operation(
            double uncorrectedVoltageIncident,
            double uncorrectedVoltageReflected,
            double uncorrectedCurrentIncident,
            double uncorrectedCurrentReflected,
            bool isPolarityPositive,
            bool isPolarityReversed,
            double voltagePickoffResistance,
            double voltageIncidentCalibrationFactor,
            double voltageReflectedCalibrationFactor,
            double currentIncidentCalibrationFactor,
            double currentReflectedCalibrationFactor,
            double voltageIncidentHighFreqAttenuation,
            double voltageReflectedHighFreqAttenuation,
            double currentIncidentHighFreqAttenuation,
            double currentReflectedHighFreqAttenuation)
        {
            double offsetVoltageIncident = uncorrectedVoltageIncident * voltageIncidentCalibrationFactor * voltageIncidentHighFreqAttenuation;
            double offsetVoltageReflected = uncorrectedVoltageReflected * voltageReflectedCalibrationFactor * voltageReflectedHighFreqAttenuation;
            // Example: incident 10 × 1.1 × 0.9 = 9.9 plus reflected 2 × 1 × 1 = 2 gives 11.9.
            var correctedVoltage = offsetVoltageIncident + offsetVoltageReflected;

            // Now we calculate the corrected current from the currentIncident and currentReflected inputs.
                        
            double offsetCurrentIncident = currentIncidentCalibrationFactor * uncorrectedCurrentIncident * currentIncidentHighFreqAttenuation;
            double offsetCurrentReflected = currentReflectedCalibrationFactor * uncorrectedCurrentReflected * currentReflectedHighFreqAttenuation;
            // Current follows the same pattern, and no term links current to voltage, so each
            // output depends only on its own two readings.
            var correctedCurrent = offsetCurrentIncident + offsetCurrentReflected;

            return new DataTypes.DataPoint(correctedVoltage, correctedCurrent);
        }
    }
}
