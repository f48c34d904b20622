using System;
using System.Linq;
using GARDENOR.Math.DataTypes;

namespace GARDENOR.Math.Pipelined.Elements.Specialized
{
    /// <summary>
    /// Corrects voltage by factor and attenuation, then removes the current drawn through the
    /// pickoff resistance plus 50 ohms.
    /// </summary>
    public sealed class VFTLPCorrection : Element
    {
        internal DataTypes.DataPoint Operation(
            double uncorrectedVoltage,
            double uncorrectedCurrentIncident,
            double uncorrectedCurrentReflected,
            bool isPolarityPositive,
            bool isPolarityReversed,
            double voltagePickoffResistance,
            double voltageCalibrationFactor,
            double currentIncidentCalibrationFactor,
            double currentReflectedCalibrationFactor,
            double voltageHighFreqAttenuation,
            double currentIncidentHighFreqAttenuation,
            double currentReflectedHighFreqAttenuation)
        {
            // The polarity flags are not used here.
            double offsetVoltage = uncorrectedVoltage * voltageCalibrationFactor * voltageHighFreqAttenuation;

            // Now we calculate the corrected current from the currentIncident and currentReflected inputs.  They are only corrected for polarity
            // and attenuation.  The voltage measured by the current pickoff and the return current must be extracted next.  These two terms will be 
            // the same if all circuits cancel.
            
            var correctedCurrent = currentIncidentCalibrationFactor * uncorrectedCurrentIncident * currentIncidentHighFreqAttenuation
                                     + currentReflectedCalibrationFactor * uncorrectedCurrentReflected * currentReflectedHighFreqAttenuation
                                     - (offsetVoltage / (voltagePickoffResistance + 50));

            // The voltage returned is the scaled voltage; for example 100 V with a 950 ohm pickoff
            // removes 100 / 1000 = 0.1 A from the current.
            return new DataTypes.DataPoint(offsetVoltage, correctedCurrent);
        }
    }
}
