/*
 * Text box for double values; the given double becomes Value unchanged.
 */
namespace GARDENOR.Framework.Units.View
{
    public class SIDoubleTextBox : SINumberTextBox<double>
    {
        protected override void SetSINumberValue(double newValue)
        {
            Value = newValue;
        }
    }
}
