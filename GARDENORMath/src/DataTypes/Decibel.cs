namespace GARDENOR.Math.DataTypes
{
    public struct Decibel
    {
        double value;

        public Decibel(double value)
        {
            this.value = value;
        }

        public double Value
        {
            get { return value; }
            set { this.value = value; }
        }
        
        /// <summary>
        /// Converts a decibel value to a voltage ratio.
        /// </summary>
        /// <param name="decibel">A decibel value.</param>
        /// <returns>A VoltageRatio based on the input decibel value.</returns>
        public static VoltageRatio ConvertToVoltageRatio(Decibel decibel)
        {
            // Uses 20 dB per decade for amplitude, e.g. 6 dB gives about 1.995.
            return new VoltageRatio(System.Math.Pow(10.0, (decibel.Value / 20.0)));
        }

        static public PowerRatio ConvertToPowerRatio(Decibel decibel)
        {
            // Uses 10 dB per decade for power, e.g. 3 dB gives about 1.995.
            return new PowerRatio(System.Math.Pow(10.0, (decibel.Value / 10.0)));
        }
    }
}
