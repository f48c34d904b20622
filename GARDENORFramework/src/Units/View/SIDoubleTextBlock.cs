/*
 * Text block for double values; SetValue stores the given double unchanged.
 */
namespace GARDENOR.Framework.Units.View
{
    using System.Windows;

    public class SIDoubleTextBlock : SINumberTextBlock<double>
    {
        protected override void SetValue(double newValue)
        {
            Value = newValue;
        }
    }
}
