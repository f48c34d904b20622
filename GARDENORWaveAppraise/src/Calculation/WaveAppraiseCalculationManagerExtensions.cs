using GARDENOR.Framework.Calculation;
using GARDENOR.Framework.Units;
using GARDENOR.Math.Pipelined.Elements.Output;
using GARDENOR.WaveAppraise.Settings;
using System;

using log4net;

namespace GARDENOR.WaveAppraise.Calculation
{
    /// <summary>
    /// Holds the string keys that calculation managers share to bind pipeline inputs and outputs
    /// and to look up buckets, plus helpers that build output elements. Keys are matched as exact
    /// strings, so a key written by one element and read by another must be identical, including
    /// spaces and case. CreateOutputElement pairs a value binding with an output element that reads
    /// it and republishes it under the same name plus OutputAppender. That suffixed name is the one
    /// measurement and annotation entries refer to.
    /// </summary>
    public static class WaveAppraiseCalculationManagerExtensions
    {
        #region Input Reserved Keys

        /// <summary>
        /// The HBM manager stores the text "HBM 500-Ohm JS-001" under this key as an initial input.
        /// </summary>
        internal const string StandardKey = "Standard";
        internal const string AdditionalAttenuationKey = "Additional Attenuation";
        internal const string DateKey = "Date";
        internal const string OscilloscopeChannelKey = "Oscilloscope Channel";
        internal const string OscilloscopeModelKey = "Oscilloscope Model";
        internal const string OscilloscopeSerialNumberKey = "Oscilloscope Serial Number";
        internal const string OscilloscopeCalibrationDueDateKey = "Oscilloscope Calibration Due Date";
        internal const string TesterModelKey = "Tester Model";
        internal const string TesterSerialNumberKey = "Tester Serial Number";
        /// <summary>
        /// Filled from the standard settings' ZeroOffsetCutoffTime when a waveform is imported.
        /// </summary>
        internal const string ZeroOffsetCutoffTimeKey = "Zero Offset Cutoff Time";
        internal const string ZeroValueKey = "Zero Value";
        internal const string CurrentProbeTypeKey = "Current Probe Type";
        internal const string CurrentProbeTypeUIKey = "Current Probe Type UI";
        internal const string OperatorKey = "Operator";

        #endregion Input Reserved Keys

        #region WaveAppraise Output Ordered Keys

        /// <summary>
        /// The HBM calculation element's signedVoltage input is bound to this key.
        /// </summary>
        internal const string SignedVoltageKey = "Signed Voltage";
        internal const string AbsoluteVoltageKey = "Absolute Voltage";
        internal const string RawWaveformKey = "Raw Waveform";
        /// <summary>
        /// The leading space is part of the key: "Ips Value" becomes "Ips Value Output", the name
        /// used by the measurements bucket entries.
        /// </summary>
        internal const string OutputAppender = " Output";
        internal const string PolarityMultiplierKey = "Polarity Multiplier";

        #region ESDJS002KeysAndValues

        internal const string CurrentThroughDUTAbsoluteMaxTimeKey = "Current Through DUT Absolute Max Time";
        /// <summary>
        /// Bound to the HBM calculation's waveform input, so the element producing this key must
        /// yield a GARDENOR.Math waveform.
        /// </summary>
        internal const string CurrentThroughDUTKey = "Current Through DUT";
        internal const string CurrentThroughDUTAbsoluteKey = "Current Through DUT Absolute"; //Absolute for current
        internal const string RiseTimeStartThresholdPercentKey = "Rise Time Start Threshold Percent";
        /// <summary>
        /// The HBM manager fills this from the settings' RiseTimeStopThresholdPercent; the key says
        /// End where the setting says Stop.
        /// </summary>
        internal const string RiseTimeEndThresholdPercentKey = "Rise Time End Threshold Percent";
        internal const string RiseTimeStartDataPointKey = "Rise Time Start Data Point";
        internal const string RiseTimeEndDataPointKey = "Rise Time End Data Point";
        internal const string RiseTimeValueKey = "Rise Time Value";
        /// <summary>
        /// The HBM manager repeats this text literally in its PASS/FAIL key list, so the two must
        /// change together.
        /// </summary>
        internal const string RiseTimePassKey = "Rise Time Pass";
        internal const string RiseTimeMaxKey = "Rise Time Max";
        internal const string RiseTimeMinKey = "Rise Time Min";
        internal const string CurrentThroughDUTSignedMaxValueKey = "Current Through DUT Signed Max Value";

        #endregion ESDJS002KeysAndValues

        #endregion WaveAppraise Output Ordered Keys

        #region Bucket Groups

        /// <summary>
        /// Managers find groups and buckets by these names with First, which throws if no group or
        /// bucket matches.
        /// </summary>
        internal const string MeasurementsBucketGroupName = "Measurements Group";
        internal const string MeasurementsBucketName = "MEASUREMENTS";
        internal const string PropertiesBucketGroupName = "Properties Group";
        internal const string PropertiesBucketName = "PROPERTIES";
        internal const string WaveformBucketGroupName = "Waveform Group";
        #endregion

        /// <summary>
        /// Prepare the output element with given binding.
        /// </summary>
        /// <typeparam name="T">The type to convert the element output to.</typeparam>
        /// <param name="outputBinding">The binding of the element.</param>
        /// <returns>An output element with the given binding converted to the given type.</returns>
        internal static OutputElement<T> CreateOutputElement<T>(string outputBinding)
        {
            var outputElement = new OutputElement<T>();

            // Example: an outputBinding of "Rise Time Value" gives an element that publishes "Rise
            // Time Value Output".
            outputElement.Output.Binding = outputBinding + OutputAppender;

            // The element reads the unsuffixed binding, so it republishes whatever the producing
            // element wrote there.
            outputElement.FindInput("value").Binding = outputBinding;

            return outputElement;
        }

        /// <summary>
        /// Prepare the output element with given binding.
        /// </summary>
        /// <typeparam name="T">The type to convert the element output to.</typeparam>
        /// <param name="element">The element to generate a an output for.</param>
        /// <returns>An output element with the given binding converted to the given type.</returns>
        internal static OutputElement<T> CreateOutputElement<T>(this GARDENOR.Math.Pipelined.Element element)
        {
            // Takes the element's binding as it stands when called, so Output.Binding must be set
            // first; a later change to the element's binding does not reach the output element.
            return CreateOutputElement<T>(element.Output.Binding);
        }
    }
}
