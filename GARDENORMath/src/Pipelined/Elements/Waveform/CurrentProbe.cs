/*
 * Converts a probe-measured waveform to current by a fixed vertical scale factor chosen from the
 * probe type name, then marks the result's Y axis as current. Operation forwards to the static
 * method. ScaleVertically does the scaling for every recognised name, and any other name throws.
 */
namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using System;
    using GARDENOR.Math.DataTypes;

    public sealed class CurrentProbe : Element
    {
        internal DataTypes.Waveform Operation(DataTypes.Waveform input, string currentProbeType)
        {
            return CurrentProbeStatic(input, currentProbeType);
        }

        public static DataTypes.Waveform CurrentProbeStatic(DataTypes.Waveform input, string currentProbeType)
        {
            Waveform waveform;

            ScaleVertically scaleElement = new ScaleVertically();
            // Names are matched ignoring case under the invariant culture, so "ct2" matches; a
            // null currentProbeType throws at this first Equals call.
            if(currentProbeType.Equals("CT2", StringComparison.InvariantCultureIgnoreCase))
            {
                waveform = scaleElement.Operation(input, 1.0);
            }
            else if (currentProbeType.Equals("CT1", StringComparison.InvariantCultureIgnoreCase))
            {
                // CT1 and CT6 share a factor of 0.2, so a sample of 5 becomes 1.0.
                waveform = scaleElement.Operation(input, 0.2);
            }
            else if(currentProbeType.Equals("CT6", StringComparison.InvariantCultureIgnoreCase))
            {
                waveform = scaleElement.Operation(input, 0.2);
            }
            else if (currentProbeType.Equals("OscilloscopeTerminated", StringComparison.InvariantCultureIgnoreCase) ||
                currentProbeType.Equals("GroundCurrent", StringComparison.InvariantCultureIgnoreCase))
            {
                // 0.02 A/V == 1 / (50 Ohm)
                const double baseImpedance = 50.0;
                // 1/50 = 0.02, so a sample of 5 becomes 0.1.
                const double multiplier = 1.0/baseImpedance;
                waveform = scaleElement.Operation(input, multiplier);
            }
            else if(currentProbeType.Equals("CDM", StringComparison.InvariantCultureIgnoreCase))
            {
                waveform = scaleElement.Operation(input, 1.0);
            }
            else
            {
                throw new InvalidOperationException("Current Probe '" + currentProbeType + "' is not a valid type");
            }

            // This is set on the new waveform from ScaleVertically, so the input keeps its own
            // axis type; Difference compares this value and throws on a mismatch.
            waveform.Item2AxisType = AxisType.Current;

            return waveform;
        }
    }
}
