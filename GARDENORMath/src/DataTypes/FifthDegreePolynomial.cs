namespace GARDENOR.Math.DataTypes
{
    /// <summary>
    /// y = a0 + a1·x + a2·x² + a3·x³ + a4·x⁴ + a5·x⁵; the coefficients are given constant term first.
    /// </summary>
    public class FifthDegreePolynomial
    {
        private readonly double[] coefficients;

        public FifthDegreePolynomial(double a0, double a1, double a2, double a3, double a4, double a5)
        {
            coefficients = new[] { a0, a1, a2, a3, a4, a5 };
        }

        /// <summary>
        /// Evaluates the polynomial at x by Horner's rule, e.g. (1, 2, 0, 0, 0, 0) at x = 3 gives 7.
        /// </summary>
        public double Evaluate(double x)
        {
            double result = 0;
            for (int i = coefficients.Length - 1; i >= 0; i--)
            {
                result = result * x + coefficients[i];
            }

            return result;
        }
    }
}
