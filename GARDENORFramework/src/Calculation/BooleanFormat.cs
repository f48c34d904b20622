namespace GARDENOR.Framework.Calculation
{
    /// <summary>
    /// How a boolean output is shown: True/False, T/F, Yes/No, Y/N, Pass/Fail, 1/0, 1/-1 or
    /// Rising/Falling.
    /// </summary>
    public enum BooleanFormat
    {
        TrueFalse,
        TF,
        YesNo,
        YN,
        PassFail,
        OneZero,
        OneNegativeOne,
        RisingFalling
    }
}
