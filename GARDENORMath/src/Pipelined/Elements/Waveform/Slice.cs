/*
 * Downsamples a waveform by averaging consecutive windows of sliceLengthSeconds, ignoring its
 * sign. Each window starts at the next unused sample and takes every following sample within that
 * length of it, inclusive. It emits the mean Y at the window's last sample time minus half the
 * length. Inputs with fewer than two samples, or a length not above the first step, come back
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using GARDENOR.Math.DataTypes;

    public sealed class Slice : Element
    {
        internal Waveform Operation(Waveform input, double sliceLengthSeconds)
        {
            Tuple<double, double>[] CurrentDataPoints = input.DataPoints.ToArray();
            double absSliceLengthSeconds = System.Math.Abs(sliceLengthSeconds);
            double halfSliceLengthSeconds = absSliceLengthSeconds / 2.0;
            if (CurrentDataPoints.Length < 2 || absSliceLengthSeconds <= CurrentDataPoints[1].Item1 - CurrentDataPoints[0].Item1)
            {
                return new Waveform(input.DataPoints, input.Item2AxisType);
            }

            List<Tuple<double, double>> resultDataPoints = new List<Tuple<double, double>>();
            for (int fromIndex = 0; fromIndex < CurrentDataPoints.Length;/*No u.p here*/)
            {
                double startingTime = CurrentDataPoints[fromIndex].Item1;
                int sampleCount = 0;
                double total = 0;
                // The starting sample always qualifies, so sampleCount is at least 1 and fromIndex
                // - 1 below is a valid index.
                while (fromIndex < CurrentDataPoints.Length && CurrentDataPoints[fromIndex].Item1 - startingTime <= absSliceLengthSeconds)
                {
                    ++sampleCount;
                    total += CurrentDataPoints[fromIndex].Item2;
                    ++fromIndex;
                }

                // Take one from the end
                double sliceValue = total / sampleCount;
                // Example: times 0..4 with Y 1..5 and length 2 give (1, 2) from samples 0–2 and
                // (3, 4.5) from samples 3–4.
                double halfmark = (CurrentDataPoints[fromIndex - 1].Item1 - halfSliceLengthSeconds);
                resultDataPoints.Add(new Tuple<double, double>(halfmark, sliceValue));
            }
            return new Waveform(resultDataPoints, input.Item2AxisType);
        }
    }
}
