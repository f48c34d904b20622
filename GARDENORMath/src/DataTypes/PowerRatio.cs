/*
 * Wraps a power ratio as a double and converts it to decibels as ten times its base-10 logarithm,
 * so 100 becomes 20 dB.
 */
namespace GARDENOR.Math.DataTypes
{
    public struct PowerRatio
    {
        double valueStore;

        public PowerRatio(double value)
        {
            valueStore = value;
        }

        public double Value
        {
            get { return valueStore; }
            set { valueStore = value; }
        }

        public static Decibel ConvertToDecibels(PowerRatio powerRatio)
        {
            return new Decibel(10.0 * System.Math.Log10(powerRatio.Value));
        }
    }
}
