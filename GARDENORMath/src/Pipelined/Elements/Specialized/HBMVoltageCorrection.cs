/*
 * Scales two pin waveforms by impedance-based factors and subtracts them. Pin1 is multiplied by 1
 * + pickoffResistance/systemImpedance and pin2 by 1 + contactResistance/systemImpedance.
 * Difference then subtracts pin2 from pin1 over their shared time span. Scaling keeps each input's
 * axis type, so both inputs must share one or Difference throws.
 */
namespace GARDENOR.Math.Pipelined.Elements.Specialized
{
    using GARDENOR.Math.DataTypes;
    using GARDENOR.Math.Pipelined.Elements.Waveform;

    public sealed class HBMVoltageCorrection : Element
    {
        internal DataTypes.Waveform Operation(DataTypes.Waveform uncorrectedPin1SenseWaveform, DataTypes.Waveform uncorrectedPin2Waveform, double pickoffResistance, double contactResistance, double systemImpedance)
        {
            // Source: IEC 61000-4-2:2008(E) Section 11.1.4.3.2
            // http://webstore.iec.ch/xpapers/preview_61000-4-2-ed2.0-en.pdf
            ScaleVertically scalingOperation = new ScaleVertically();
            // Example: pickoffResistance 1 with systemImpedance 50 gives 1.02, so a sample of 10
            // becomes 10.2.
            double pin1Multiplier = 1 + (pickoffResistance / systemImpedance);
            DataTypes.Waveform pin1CorrectedWaveformInAmps = scalingOperation.Operation(uncorrectedPin1SenseWaveform, pin1Multiplier);
            double pin2Multiplier = 1 + (contactResistance / systemImpedance);
            DataTypes.Waveform pin2CorrectedWaveformInAmps = scalingOperation.Operation(uncorrectedPin2Waveform, pin2Multiplier);

            return new Difference().Operation(pin1CorrectedWaveformInAmps, pin2CorrectedWaveformInAmps);
        }
    }
}
