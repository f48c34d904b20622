/*
 * Fits a straight line to a waveform by ordinary least squares from the sums of x, y, x² and xy.
 * The line is returned as a FifthDegreePolynomial with yIntercept as the first argument, slope as
 * the second and zero for the other four. A null or empty waveform gives all zeros.
 */
using System;
using System.Linq;

namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    using GARDENOR.Math.DataTypes;

    public sealed class LeastSquaresFit : Element
    {
        internal FifthDegreePolynomial Operation(DataTypes.Waveform input)
        {
            if (input != null && input.DataPoints.Count() > 0)
            {
                double numberOfDataPoints = input.DataPoints.Count();
                double sumOfX = 0;
                double sumOfY = 0;
                double sumOfXSquared = 0;
                double sumOfXTimesY = 0;
                foreach (Tuple<double, double> dataPoint in input.DataPoints)
                {
                    sumOfX += dataPoint.Item1;
                    sumOfY += dataPoint.Item2;
                    sumOfXSquared += dataPoint.Item1 * dataPoint.Item1;
                    sumOfXTimesY += dataPoint.Item1 * dataPoint.Item2;
                }

                // Example: points (0, 1), (1, 3), (2, 5) give slope (39 − 27)/(15 − 9) = 2 and
                // intercept (39 − 45)/(9 − 15) = 1.
                double slope = ((sumOfXTimesY * numberOfDataPoints) - (sumOfX * sumOfY))/((sumOfXSquared * numberOfDataPoints) - (sumOfX * sumOfX));
                double yIntercept = ((sumOfXTimesY*sumOfX) - (sumOfY * sumOfXSquared))/((sumOfX*sumOfX) - (numberOfDataPoints*sumOfXSquared));

                return new FifthDegreePolynomial(yIntercept, slope, 0, 0, 0, 0);
            }
            else
            {
                return new FifthDegreePolynomial(0, 0, 0, 0, 0, 0);
            }
        }
    }
}
