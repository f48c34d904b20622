namespace GARDENOR.Math.Extensions
{
    public static class DoubleRangeExtensions
    {
        /// <summary>
        /// Maps value linearly from the range (fromStart, fromEnd) onto (toStart, toEnd), e.g. 5 in (0, 10)
        /// mapped onto (1, 2) gives 1.5. Values outside the first range map outside the second.
        /// </summary>
        public static double EquivalentValueInNewRange(this double value, double fromStart, double fromEnd, double toStart, double toEnd)
        {
            return toStart + (value - fromStart) * (toEnd - toStart) / (fromEnd - fromStart);
        }
    }
}
