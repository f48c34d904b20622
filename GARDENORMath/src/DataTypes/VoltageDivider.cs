namespace GARDENOR.Math.DataTypes
{
    /// <summary>
    /// Treats a divider as attenuation with ratio (R + Z) / Z, stored through the Attenuator base.
    /// </summary>
    public class VoltageDivider : Attenuator
    {
        private const double DefaultSystemImpedance = 50.0;
        double systemImpedance;
        double dividerResistance;

        public VoltageDivider(double dividerResistance)
            : this(dividerResistance, DefaultSystemImpedance)
        {
        }

        /// <summary>
        /// The attenuation is fixed here from the arguments, and the two properties are plain
        /// stored values.
        /// </summary>
        public VoltageDivider(double dividerResistance, double systemImpedance)
            : base(CalculateVoltageRatio(dividerResistance, systemImpedance))
        {
            DividerResistance = dividerResistance;
            SystemImpedance = systemImpedance;
        }
        
        public double DividerResistance { get; set; }

        public double SystemImpedance { get; set; }

        /// <summary>
        /// Calculate the VoltageRatio of a voltage divider based on the supplied divider resistance and system impedance.
        /// </summary>
        /// <param name="dividerResistance">The resistance of the divider.</param>
        /// <param name="systemImpedance">The system impedance of the test, typically 50 Ohms.</param>
        /// <returns>A VoltageRatio object.</returns>
        public static VoltageRatio CalculateVoltageRatio(double dividerResistance, double systemImpedance)
        {
            // E.g. 450 ohms into 50 ohms gives 50 / 500 = 0.1, so the ratio is 10 (20 dB).
            double partialVoltageWithDividerRef = systemImpedance / (dividerResistance + systemImpedance);
            return new VoltageRatio(1.0 / partialVoltageWithDividerRef);
        }

        /// <summary>
        /// Calculates the required divider resistance from a voltage ratio.
        /// </summary>
        /// <param name="voltageRatio">The VoltageRatio to calculate the divider resistance from.</param>
        /// <returns>Resistance of the divider.</returns>
        public static double CalculateDividerResistanceFromVoltageRatio(VoltageRatio voltageRatio)
        {
            return CalculateDividerResistanceFromVoltageRatio(voltageRatio, DefaultSystemImpedance);
        }

        /// <summary>
        /// Calculates the required divider resistance from a voltage ratio and system impedance.
        /// </summary>
        /// <param name="voltageRatio">The VoltageRatio to calculate the divider resistance from.</param>
        /// <param name="systemImpedance">The system impedance.</param>
        /// <returns>Resistance of the divider.</returns>
        public static double CalculateDividerResistanceFromVoltageRatio(VoltageRatio voltageRatio, double systemImpedance)
        {
            // This is the inverse of CalculateVoltageRatio, R = Z(ratio - 1), e.g. ratio 10 at 50
            // ohms gives 450, and a ratio below 1 gives a negative value.
            return (voltageRatio.Value * systemImpedance) - systemImpedance;
        }
    }
}
