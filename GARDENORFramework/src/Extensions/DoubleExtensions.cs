namespace GARDENOR.Framework.Extensions
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// True when the two values differ by no more than the tolerance.
        /// </summary>
        public static bool EqualsApproximately(this double value, double other, double tolerance)
        {
            return System.Math.Abs(value - other) <= tolerance;
        }
    }
}
