/*
 * Int text block: SetValue rounds to nearest, ties to even, so 2.5 gives 2.
 */
namespace GARDENOR.Framework.Units.View
{
    using System;
    using System.Windows;

    public class SIIntegerTextBlock : SINumberTextBlock<int>
    {
        protected override void SetValue(double newValue)
        {
            Value = Convert.ToInt32(newValue);
        }
    }
}
