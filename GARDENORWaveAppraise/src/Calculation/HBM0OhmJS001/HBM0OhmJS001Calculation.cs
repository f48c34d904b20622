/*
 * Turns a waveform and the analysis settings into an IHBM0OhmStandard result. Every argument goes
 * to the HBM0OhmJS001Standard constructor unchanged, except the waveform, which is first rebuilt
 * as the verifier library's own waveform type.
 */
using System.Linq;
using System.Windows;
using GARDENOR.Math.DataTypes;
using GARDENOR.Math.Pipelined;
using Waveform = GARDENOR.Math.DataTypes.Waveform;
using ESDWaveformVerifier.DataTypes;
using ESDWaveformVerifier;
using ESDWaveformVerifier.HBM0OhmJS001;

namespace GARDENOR.WaveAppraise.Calculation.HBM0OhmJS001
{
    public class HBM0OhmJS001Calculation : Element
    {
        internal IHBM0OhmStandard Operation(
            bool compensateForNoise,
            double compensateForNoiseCutoffTime,
            double peakCurrentDerivationOffsetTime,
            bool findDoublePeak, 
            double doublePeakPercentIncrease,
            double doublePeakLowerPercentCutoff,
            Waveform waveform,
            double signedVoltage)
        {
               // Several settings are doubles passed by position, so their order here must match
               // the constructor's; a swap would still compile.
               return new HBM0OhmJS001Standard(
                    compensateForNoise,
                    compensateForNoiseCutoffTime,
                    peakCurrentDerivationOffsetTime,
                    findDoublePeak,
                    doublePeakPercentIncrease,
                    doublePeakLowerPercentCutoff,
                    ConvertMathToPublicWaveform(waveform),
                    signedVoltage
                    );
        }

        /// <summary>
        /// Maps each data point, in order, to a verifier DataPoint built from its Item1 and Item2
        /// values; an empty waveform gives an empty sequence.
        /// </summary>
        private static ESDWaveformVerifier.DataTypes.Waveform ConvertMathToPublicWaveform(Waveform waveform)
        {
            return new ESDWaveformVerifier.DataTypes.Waveform(
                waveform.DataPoints.Select(dp => new ESDWaveformVerifier.DataTypes.DataPoint(dp.Item1, dp.Item2)));
        }
    }
}
