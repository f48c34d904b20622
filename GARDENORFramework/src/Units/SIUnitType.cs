namespace GARDENOR.Framework.Units
{
    /// <summary>
    /// The unit a number is measured in. Ampere and Amps are other names for Current, Second for
    /// Time, NoSIUnit for None and Ratio for Dimensionless.
    /// </summary>
    public enum SIUnitType
    {
        None,
        Voltage,
        Current,
        Power,
        Resistance,
        Capacitance,
        Inductance,
        Length,
        Time,
        Samples,
        Percent,
        Frequency,
        /// <summary>
        /// A plain number with no unit.
        /// </summary>
        Dimensionless,
        /// <summary>
        /// A fraction already expressed in hundredths, shown as a percentage.
        /// </summary>
        MetricFraction,

        NoSIUnit = None,
        Ampere = Current,
        Amps = Current,
        Second = Time,
        Ratio = Dimensionless
    }
}
