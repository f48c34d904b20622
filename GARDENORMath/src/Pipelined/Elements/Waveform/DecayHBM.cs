/*
 * Measures how long a pulse takes, after timeMax, to fall to 36.788% of peakCurrent. One pass
 * records the first sample after timeMax that lies below that target, along with its index. The
 * preceding sample is then added, the crossing time is interpolated linearly between the two, and
 * timeMax is subtracted.
 */
namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using GARDENOR.Math.DataTypes;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class DecayHBM : Element
    {
        internal double Operation(Waveform input, double peakCurrent, double timeMax)
        {
            int thresholdPosition = 0;
            int position = 0;
            double decayTime = 0;
            double decayFinalTime;
            double target = peakCurrent * .36788;
            bool crossingFound = false;
            List<Tuple<double, double>> StartPoints = new List<Tuple<double, double>>();
            foreach (Tuple<double, double> datapoint in input.DataPoints)
            {
                // Only the first sample after timeMax that is below the target is recorded.
                if (datapoint.Item1 > timeMax && target > datapoint.Item2 && !crossingFound)
                {
                    crossingFound = true;
                    thresholdPosition = position;
                    StartPoints.Add(new Tuple<double, double>(datapoint.Item1, datapoint.Item2));
                }
                position += 1;
            }

            crossingFound = false;

            // Returns 0 when no sample after timeMax drops below the target.
            if (thresholdPosition == 0)
            {
                return 0.0;
            }
            // A crossing at index 0 also returns above, so thresholdPosition - 1 is valid here;
            // StartPoints[0] is the crossing sample and StartPoints[1] its predecessor.
            StartPoints.Add(input.DataPoints.ElementAt(thresholdPosition - 1));

            // Example: peakCurrent 10 gives target 3.6788; predecessor (2, 4) and crossing (3, 3)
            // give 0.3212 × 1 + 2 = 2.3212, and timeMax 1 leaves 1.3212.
            decayFinalTime = ((target - StartPoints[1].Item2) / (StartPoints[0].Item2 - StartPoints[1].Item2) * (StartPoints[0].Item1 - StartPoints[1].Item1) + StartPoints[1].Item1);
            decayTime = decayFinalTime - timeMax;

            return (decayTime);
        }

        public override bool VisibleOnDesigner
        {
            get
            {
                return false;
            }
        }
    }
}
