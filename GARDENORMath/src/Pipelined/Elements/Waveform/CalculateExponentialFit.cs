/*
 * Fits y = A·exp(-x / tou) to a waveform by least squares on ln y and returns the pair (A, tou) as
 * a DataPoint; the element is hidden from the designer.
 */
using GARDENOR.Math.DataTypes;
using System;
using System.Linq;

namespace GARDENOR.Math.Pipelined.Elements.Waveform
{
    public sealed class CalculateExponentialFit : Element
    {
        internal DataTypes.DataPoint Operation(DataTypes.Waveform input)
        {
            var n = Convert.ToDouble(input.DataPoints.Count());
            // Math.Log of a zero or negative sample gives -infinity or NaN, which then spreads
            // into both results.
            var sigmaY = DataPointsSummation(input, dp => System.Math.Log(dp.Item2));
            var sigmaXsquared = DataPointsSummation(input, dp => System.Math.Pow(dp.Item1, 2));
            var sigmaX = DataPointsSummation(input, dp => dp.Item1);
            var sigmaXy = DataPointsSummation(input, dp => dp.Item1 * System.Math.Log(dp.Item2));
            // a / E is the fitted intercept ln A, and B / E is the slope of ln y against x, so tou
            // = -E / B is minus the reciprocal of that slope.
            var a = sigmaY * sigmaXsquared - sigmaX * sigmaXy;
            var b1 = sigmaXy;
            var b2 = sigmaX;
            var b3 = sigmaY;
            var B = n * b1 - b2 * b3;

            var C = sigmaXsquared;
            var D = sigmaX;

            var E = n * C - System.Math.Pow(D, 2);

            var A = System.Math.Exp(a / E);
            var tou = E * -1 / B;

            return new DataTypes.DataPoint(A, tou);
        }

        public override bool VisibleOnDesigner 
        {
            get
            {
                return false;
            }
        }

        private static double DataPointsSummation(DataTypes.Waveform waveform, Func<Tuple<double, double>, double> func)
        {
            return waveform.DataPoints.Sum(dp => func(dp));
        }
    }
}
