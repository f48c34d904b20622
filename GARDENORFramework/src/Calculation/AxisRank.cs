namespace GARDENOR.Framework.Calculation
{
    /// <summary>
    /// The chart axis an output or annotation is drawn against. First is another name for Primary.
    /// </summary>
    public enum AxisRank
    {
        Undefined,
        Primary,
        Secondary,
        Tertiary,
        First = Primary
    }
}
