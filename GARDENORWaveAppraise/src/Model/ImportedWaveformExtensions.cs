/*
 * Derives the CDM oscilloscope bandwidth class and the sampling frequency from an
 * ImportedWaveform's metadata and samples.
 */
using System;
using System.Linq;

namespace GARDENOR.WaveAppraise.Model
{
  public static class ImportedWaveformExtensions
  {
    public static bool CDMIsOscilloscopeHighBandwidth(this ImportedWaveform importedWaveform)
    {
      // The test is strictly above 2000 MHz: 2000 gives false and 2500 gives true.
      return importedWaveform.OscilloscopeBandwidthMegahertz > 2000;
    }

    public static double SamplingFrequency(this ImportedWaveform importedWaveform)
    {
      if (importedWaveform.RawWaveform.DataPoints.Count() < 2)
        return 0;

      // Uses only the first two points. A 4e-10 s step gives 2.5e9 Hz, and non-increasing times
      // return 0.
      var difference = importedWaveform.RawWaveform.DataPoints.ElementAt(1).Item1 - importedWaveform.RawWaveform.DataPoints.ElementAt(0).Item1;
      if (difference > 0)
      {
        return System.Math.Round(1 / difference);
      }
      else
      {
        return 0;
      }
    }
  }
}
