namespace GARDENOR.Framework.Units.View
{
    using System;

    public class SIIntegerTextBox : SINumberTextBox<int>
    {
        /// <summary>
        /// Rounds half to even, e.g. 2.5 gives 2; values outside the int range throw
        /// OverflowException.
        /// </summary>
        protected override void SetSINumberValue(double newValue)
        {
            Value = Convert.ToInt32(newValue);
        }
    }
}
