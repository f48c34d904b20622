/*
 * Waveform kinds with explicit values; Unknown is 0, so it is the default.
 */
namespace GARDENOR.WaveAppraise.Model
{
    public enum WaveformType {
        Unknown = 0, 
        CDM = 1,
        HBM = 2, 
        MM = 3
    }
}
