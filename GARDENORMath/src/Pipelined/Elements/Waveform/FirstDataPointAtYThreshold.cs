namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using GARDENOR.Math.DataTypes;
    using GARDENOR.Math.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Returns the first datapoint at the given Y threshold
    /// </summary>
    public sealed class FirstDataPointAtYThreshold : Element
    {
        /// <summary>
        /// Finds the first crossing of the threshold, scanning from the lowest index, and
        /// interpolates its x value.
        /// </summary>
        internal DataPoint Operation(DataTypes.Waveform input, double threshold)
        {
            return DataPointAtThreshold(input, threshold, true);
        }

        /// <summary>
        /// Returns the data point at a particular Y threshold in the form (x,y) 
        /// based off finding the x location of that threshold. If the threshold is crossed multiple
        /// times, returning the first or the last occurence of the threshold, depending on findFirstThreshold.
        /// </summary>
        /// <param name="waveform">The waveform to find a threshold in.</param>
        /// <param name="yThreshold">The Y threshold.</param>
        /// <param name="findFirstThreshold">Whether or not to find the first threshold.</param>
        /// <returns>An data point with its x coordinate set to the x value at the y threshold, and the Y value set to the Y threshold.</returns>
        internal static DataPoint DataPointAtThreshold(DataTypes.Waveform waveform, double yThreshold, bool findFirstThreshold)
        {
            // An empty waveform gives (0, 0), the same value as when no crossing is found, so
            // callers cannot tell the two apart.
            if (waveform.DataPoints.Count() < 1)
            {
                return new DataPoint(0, 0);
            }

            // This returns two indexes for a crossing between samples, one index for a sample
            // exactly on the threshold, or none when the threshold is never crossed.
            IEnumerable<int> thresholdCrossingIndex = FindThresholdCrossingIndexes(waveform, yThreshold, findFirstThreshold);

            // The two indexes are in scan order, so on a backward scan the first one is the later
            // sample; linear interpolation gives the same x value either way.
            if (thresholdCrossingIndex.Count() == 2)
            {
                Tuple<double, double> dataPointBeforeCrossing = waveform.DataPoints.ElementAt(thresholdCrossingIndex.ElementAt(0));
                Tuple<double, double> dataPointAfterCrossing = waveform.DataPoints.ElementAt(thresholdCrossingIndex.ElementAt(1));
                // Maps the threshold from the Y span of the two samples onto their X span, e.g.
                // samples (1, 0) and (2, 10) with threshold 5 give x = 1.5.
                double xDataValue = yThreshold.EquivalentValueInNewRange(
                    dataPointBeforeCrossing.Item2,
                    dataPointAfterCrossing.Item2,
                    dataPointBeforeCrossing.Item1,
                    dataPointAfterCrossing.Item1);
                return new DataPoint(xDataValue, yThreshold);
            }
            else if (thresholdCrossingIndex.Count() == 1)
            {
                // An exact hit returns the sample itself, whose Y equals the threshold.
                Tuple<double, double> exactCrossingDataPoint = waveform.DataPoints.ElementAt(thresholdCrossingIndex.First());
                return new DataPoint(exactCrossingDataPoint.Item1, exactCrossingDataPoint.Item2);
            }

            return new DataPoint(0, 0);
        }

        /// <summary>
        /// Scans forward when findFirstThreshold is true and backward otherwise, and stops at the
        /// first exact hit or the first change of side.
        /// </summary>
        private static IEnumerable<int> FindThresholdCrossingIndexes(DataTypes.Waveform waveform, double yThreshold, bool findFirstThreshold)
        {
            if (waveform == null || waveform.DataPoints.Count() < 1)
            {
                throw new ArgumentNullException("Waveform cannot be null, and must have at least 1 data point");
            }

            // A NaN threshold would never compare equal or greater, so no crossing could ever be
            // found.
            if (double.IsInfinity(yThreshold) || double.IsNaN(yThreshold))
            {
                throw new ArgumentOutOfRangeException("Threshold cannot be infinity or NaN");
            }

            List<int> indexesToEvaluate = new List<int>();
            if (findFirstThreshold)
            {
                for (int x = 0; x < waveform.DataPoints.Count(); x++)
                {
                    indexesToEvaluate.Add(x);
                }
            }
            else
            {
                for (int x = waveform.DataPoints.Count() - 1; x >= 0; x--)
                {
                    indexesToEvaluate.Add(x);
                }
            }

            // Stays null until the first sample is seen, so the first sample alone can never count
            // as a crossing.
            bool? conditionToMatch = null;
            for (int dataPointIndex = 0; dataPointIndex < indexesToEvaluate.Count; dataPointIndex++)
            {
                var yValue = waveform.DataPoints.ElementAt(indexesToEvaluate[dataPointIndex]).Item2;

                // Special case where the datapoint is exactly equal to the threshold
                if (yValue == yThreshold)
                {
                    return new List<int> { indexesToEvaluate[dataPointIndex] };
                }

                // A sample below the threshold and one above it fall on opposite sides; equality
                // has already returned above.
                var dataPointCondition = yValue > yThreshold;

                // The conditional state has changed which means we have crossed the threshold,
                // return the index of this datapoint and its predecessor.
                if (conditionToMatch != null)
                {
                    if (conditionToMatch.Value != dataPointCondition)
                    {
                        // Returns the previous index in scan order and the current one, bracketing
                        // the crossing.
                        return new List<int> { indexesToEvaluate[dataPointIndex - 1], indexesToEvaluate[dataPointIndex] };
                    }
                }

                conditionToMatch = dataPointCondition;
            }

            return new List<int>();
        }
    }
}
