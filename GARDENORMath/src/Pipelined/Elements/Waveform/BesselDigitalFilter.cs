/*
 * Applies a third-order recursive digital filter to a waveform, with coefficients chosen from a
 * fixed table by sampling frequency. The start is padded with three samples equal to the mean of
 * the first three values, so the recursion begins from values near the signal rather than from
 * zero. The padding is dropped afterwards, so the output has as many points as the input. Every
 * output time is moved earlier by the table's delay in samples divided by the sampling frequency.
 */
namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using Pipelined;

    using GARDENOR.Math.DataTypes;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class BesselDigitalFilter : Element
    {
        /// <summary>
        /// Keyed by sampling frequency in Hz. Each tuple holds the feed-forward gain (Item1,
        /// tripled for the two middle taps), three feedback coefficients applied to earlier outputs
        /// (Item2 to Item4), and the delay in samples (Item5).
        /// </summary>
        static Dictionary<long, Tuple<double, double, double, double, int>> samplingCoefficientSets =
            new Dictionary<long, Tuple<double, double, double, double, int>>()
            {
                // 1ns, 1GHz
                {1000000000, new Tuple<double, double, double, double, int>(0.1494114328806680, 0.0032040352, -0.1598574107, -0.0386380876, 1)},
                // 0.8ns, 1.25GHz
                {1250000000, new Tuple<double, double, double, double, int>(0.0957447255353309,0.02732542, -0.2145651016, 0.4212818776, 2)},
                // 0.5ns, 2GHz
                {2000000000, new Tuple<double, double, double, double, int>(0.0349655509514258, 0.1133638615, -0.6108579429, 1.2177696739, 3)},
                // 0.4ns, 2.5GHz
                {2500000000, new Tuple<double, double, double, double, int>(0.0208964055593582, 0.1765684016, -0.8651729334, 1.5214332873, 3)},
                // 0.25ns, 4GHz
                {4000000000, new Tuple<double, double, double, double, int>(0.006577303289247610, 0.3402988787, -1.4152725242, 2.0223552191, 6)},
                // 0.2ns, 5GHz
                {5000000000, new Tuple<double, double, double, double, int>(0.003688644050680860, 0.4226750651, -1.6550518354, 2.2028676179, 7)},
                {10000000000, new Tuple<double, double, double, double, int>(0.000558936637177688, 0.6506765639, -2.241198996, 2.586050939, 13)},
                {20000000000, new Tuple<double, double, double, double, int>(0.0000773429429650620, 0.8067320684, -2.5964900213, 2.7891392093, 27)},
            };




        internal DataTypes.Waveform Operation(DataTypes.Waveform input, double samplingFrequency)
        {
            // Three or fewer points are returned as an unfiltered copy, because the padding
            // average and the recursion both need more samples than the filter order.
            if (input.DataPoints.Count() <= 3)
            {
                return new DataTypes.Waveform(input.DataPoints, input.Item2AxisType);
            }

            int order = 3;

            List<Tuple<double, double>> source = new List<Tuple<double, double>>(input.DataPoints);

            // Value used for the samples before the start of the waveform
            double valueFor0thOrders = 0;
            // It is the average of the first 'order' samples
            for (int i = 0; i < order; i++)
            {
                valueFor0thOrders += source[i].Item2;
            }

            valueFor0thOrders = valueFor0thOrders / order;

            // Insert 3 points at the begining and equals the value to the average
            for (int i = 0; i < order; i++)
            {
                // Each insert goes at index 0 and reuses the current first time, so all three
                // padding samples share the waveform's original first time.
                source.Insert(0, new Tuple<double, double>(source[0].Item1, valueFor0thOrders));
            }

            List<Tuple<double, double>> result = new List<Tuple<double, double>>(source.Count);

            var correctSamplingSet = GetCorrectSamplingCoefficientSet(samplingFrequency);

            double A31tao = correctSamplingSet.Item1;
            double A32tao = correctSamplingSet.Item1 * 3;
            double B3tao1 = correctSamplingSet.Item2;
            double B3tao2 = correctSamplingSet.Item3;
            double B3tao3 = correctSamplingSet.Item4;

            // The filtered data is shifted in time by the number of samples of delay given by the coefficient set
            int delayOrders = correctSamplingSet.Item5;

            // e.g. 2 GHz with a delay of 3 samples gives -1.5e-9, shifting every time 1.5 ns
            // earlier.
            double delay = (1 / samplingFrequency) * delayOrders * -1;

            for (int i = 0; i < source.Count; i++)
            {
                Tuple<double, double> sample;
                // The first three results are the padding samples copied unfiltered, which gives
                // the recursion its initial previous outputs.
                if (i < order)
                {
                    sample = new Tuple<double, double>(source[i].Item1 + delay, source[i].Item2);
                }
                else
                {
                    // y[i] = A·(x[i-3] + 3x[i-2] + 3x[i-1] + x[i]) + B1·y[i-3] + B2·y[i-2] +
                    // B3·y[i-1], where x is the padded input and y holds the results computed so
                    // far.
                    double y = (A31tao * source[i - order].Item2) +
                               (A32tao * source[i - (order - 1)].Item2) +
                               (A32tao * source[i - (order - 2)].Item2) +
                               (A31tao * source[i - (order - 3)].Item2) +
                               (B3tao1 * result[i - order].Item2) +
                               (B3tao2 * result[i - (order - 1)].Item2) +
                               (B3tao3 * result[i - (order - 2)].Item2);

                    sample = new Tuple<double, double>(source[i].Item1 + delay, y);
                }

                result.Add(sample);
            }

            // Drops the padding, so the result lines up one-to-one with the input points.
            result.RemoveRange(0, order);

            return new DataTypes.Waveform(result, input.Item2AxisType);
        }

        /// <summary>
        /// This method gets the closest higher samples frequency set of coefficients.
        /// </summary>
        private static Tuple<double, double, double, double, int> GetCorrectSamplingCoefficientSet(double samplingFrequency)
        {
            // e.g. 3 GHz uses the 4 GHz set, exactly 1 GHz uses its own set, and 30 GHz passes
            // every key and gets the 20 GHz set.
            var orderedKeys = samplingCoefficientSets.Keys.OrderBy(sf => sf);

            foreach (long key in orderedKeys)
            {
                if (samplingFrequency <= key)
                {
                    return samplingCoefficientSets[key];
                }
            }

            // Otherwise return the largest.
            return samplingCoefficientSets[orderedKeys.Last()];
        }
    }
}
