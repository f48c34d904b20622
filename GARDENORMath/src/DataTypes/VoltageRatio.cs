namespace GARDENOR.Math.DataTypes
{
    public struct VoltageRatio
    {
        double valueStore;

        public VoltageRatio(double value)
        {
            valueStore = value;
        }

        public double Value
        {
            get { return valueStore; }
            set { valueStore = value; }
        }

        public static Decibel ConvertToDecibels(VoltageRatio voltageRatio)
        {
            // E.g. 10 gives 20 dB; zero gives negative infinity.
            return new Decibel(20.0 * System.Math.Log10(voltageRatio.Value));
        }

        /// <summary>
        /// Converts a resistance in Ohms to a voltage ratio (based on the standard 50ohm impedance).
        /// </summary>
        /// <param name="resistance">The resistance value in Ohms.</param>
        public static VoltageRatio CalculateVoltageRatioFromResistance(double resistance, double systemImpedance = 50.0)
        {
            // Guards the division below; the resistance itself is not range-checked.
            if (systemImpedance <= 0.0)
            {
                throw new System.ArgumentOutOfRangeException("System impedance must be greater than zero");
            }
            // E.g. 450 ohms at 50 gives 10, matching VoltageDivider.CalculateVoltageRatio.
            return new VoltageRatio((resistance + systemImpedance) / systemImpedance);
        }
    }
}
