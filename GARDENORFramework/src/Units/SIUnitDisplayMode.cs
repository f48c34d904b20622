namespace GARDENOR.Framework.Units
{
    /// <summary>
    /// How the unit follows the number: as a full word ("4.7 kilovolts"), as a symbol ("4.7 kV") or
    /// not at all. FullWord is another name for Full.
    /// </summary>
    public enum SIUnitDisplayMode
    {
        Full,
        Abbreviated,
        None,

        FullWord = Full
    }
}
