namespace GARDENOR.Framework.Calculation
{
    /// <summary>
    /// The unit of a marker's radius: screen pixels, a percentage of the chart, or X or Y axis values.
    /// </summary>
    public enum MarkerRadiusUnit
    {
        Pixels,
        Percent,
        ValueX,
        ValueY
    }
}
