/*
 * Measures the 10%–90% rise time relative to a reference level ips. Two passes each find the first
 * sample anywhere in the waveform that lies strictly above a threshold and pair it with the sample
 * before it. The time where the line between them meets the threshold is interpolated. The result
 * is the 90% time minus the 10% time, or 0 when either crossing has no predecessor.
 */
namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using GARDENOR.Math.DataTypes;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Rise Time will operate on a single waveform within a WaveformSet
    /// </summary>
    public sealed class RiseTime : Element
    {
        internal double Operation(Waveform input, double ips)
        {
            int position = 0;
            int thresholdPosition = 0;
            double riseTime = 0.0;
            double initialTarget;
            double finalTarget;
            double initialTime;
            double finalTime;
            bool crossingFound = false;
            initialTarget = ips * 0.1;
            finalTarget = ips * 0.9;
            List<Tuple<double, double>> initialStartPoints = new List<Tuple<double, double>>();
            List<Tuple<double, double>> finalStartPoints = new List<Tuple<double, double>>();
            foreach (Tuple<double, double> datapoint in input.DataPoints)
            {
                if (initialTarget < datapoint.Item2 && !crossingFound)
                {
                    crossingFound = true;
                    thresholdPosition = position;
                    initialStartPoints.Add(new Tuple<double, double>(datapoint.Item1, datapoint.Item2));
                }
                position += 1;
            }

            crossingFound = false;
            // If the first crossing is at index 0, or there is none (thresholdPosition stays 0),
            // there is no earlier sample to interpolate from, so 0 is returned.
            if (thresholdPosition > 0 && input.DataPoints.ElementAtOrDefault(thresholdPosition - 1) != null)
            {
                initialStartPoints.Add(input.DataPoints.ElementAt(thresholdPosition - 1));
            }
            else
            {
                return 0.0;
            }
            // These are reset before the second pass so that a missed 90% crossing leaves
            // thresholdPosition at 0 instead of the 10% index.
            thresholdPosition = 0;
            position = 0;
            foreach (Tuple<double, double> datapoint in input.DataPoints)
            {
                if (finalTarget < datapoint.Item2 && !crossingFound)
                {
                    crossingFound = true;
                    thresholdPosition = position;
                    finalStartPoints.Add(new Tuple<double, double>(datapoint.Item1, datapoint.Item2));
                }
                position += 1;
            }

            crossingFound = false;

            // Returns 0 when no sample rises above 90%, as for the 10% step.
            if (thresholdPosition == 0)
            {
                return 0.0;
            }
            finalStartPoints.Add(input.DataPoints.ElementAt(thresholdPosition - 1));

            // Example: ips 10 and samples (0, 0), (1, 2), (2, 8), (3, 10): the 10% pair (1, 2) and
            // (0, 0) gives 0.5, the 90% pair (3, 10) and (2, 8) gives 2.5, so riseTime is 2.0.
            initialTime = (initialTarget - initialStartPoints[1].Item2) / (initialStartPoints[0].Item2 - initialStartPoints[1].Item2) * (initialStartPoints[0].Item1 - initialStartPoints[1].Item1) + initialStartPoints[1].Item1;

            finalTime = (finalTarget - finalStartPoints[1].Item2) / (finalStartPoints[0].Item2 - finalStartPoints[1].Item2) * (finalStartPoints[0].Item1 - finalStartPoints[1].Item1) + finalStartPoints[1].Item1;

            riseTime = finalTime - initialTime;

            return (riseTime);
        }

        public override bool VisibleOnDesigner
        {
            get { return false; }
        }
    }
}
