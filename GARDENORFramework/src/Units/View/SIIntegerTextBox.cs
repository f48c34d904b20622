namespace GARDENOR.Framework.Units.View
{
    using System;

    public class SIIntegerTextBox : SINumberTextBox<int>
    {
        /// <summary>
        /// Rounds half to even, e.g. 2.5 gives 2. A value outside the int range is rejected:
        /// Value keeps its last good number and the text is redrawn from it.
        /// </summary>
        protected override void SetSINumberValue(double newValue)
        {
            try
            {
                Value = Convert.ToInt32(newValue);
            }
            catch (OverflowException)
            {
            }
        }
    }
}
