/*
 * Wraps a pipeline waveform in a CDMJS002 standard evaluation. Operation copies each GARDENOR data
 * point into the verifier's own waveform type. It then passes that waveform, with the signed
 * voltage and the target-size and bandwidth flags, to the CDMJS002Standard constructor.
 */
namespace GARDENOR.WaveAppraise.Calculation.CDMJS002
{
    using GARDENOR.Math.DataTypes;
    using GARDENOR.Math.Pipelined;
    using ESDWaveformVerifier;
    using System.Linq;

    public class CDMJS002Calculation : Element
    {
        internal ICDMStandard Operation(Waveform waveform, double signedVoltage, bool isLargeTarget,
          bool oscilloscopeIsHighBandwidth)
        {
            return new ESDWaveformVerifier.CDMJS002.CDMJS002Standard(ConvertMathToPublicWaveform(waveform), signedVoltage, isLargeTarget, 
              oscilloscopeIsHighBandwidth);
        }

        private static ESDWaveformVerifier.DataTypes.Waveform ConvertMathToPublicWaveform(Waveform waveform)
        {
            // Item1 and Item2 of each source point become the new point's first and second
            // arguments, and the source order is kept.
            return new ESDWaveformVerifier.DataTypes.Waveform(waveform.DataPoints.Select(dp => new ESDWaveformVerifier.DataTypes.DataPoint(dp.Item1, dp.Item2)));
        }
    }
}
