using System;
using System.Globalization;
using System.Windows.Data;

namespace GARDENOR.Framework.Converters
{
    public class PercentageConverter : IValueConverter
    {
        /// <summary>
        /// Converts the double value to a percentage format.  Rounds the percentage to the given number
        /// of decimal places (0 by default).  A negative number of decimals leaves the value unrounded.
        /// </summary>
        /// <param name="value">the number to be converted</param>
        /// <param name="decimals">(optional) number of decimals the percentage is rounded to</param>
        /// <returns>string representation of the number in percentage format</returns>
        public static string ConvertStatic(double value, int decimals = 0)
        {
            // The input is a fraction, so 0.256 becomes 25.6 percent.
            var percent = value * 100;

            if (decimals >= 0)
            {
                // Round in percentage form, so no floating point artifacts remain after the multiplication.
                percent = System.Math.Round(percent, decimals);
            }               

            // Concatenation uses the current culture, so the decimal separator can be a comma on
            // some systems.
            return (percent + " %");
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws on a null or non-double value, such as a boxed int.
            var val = (double)value;
            int decimalPoints = 0;

            
            if (parameter != null && parameter is int)
            {
                decimalPoints = (int)parameter;
            }
            else if (parameter != null && parameter is string)
            {
                // A parameter string that fails to parse sets decimalPoints to zero through out,
                // so it rounds to whole percents.
                if (Int32.TryParse(parameter as string, out decimalPoints))
                { }
            }

            return ConvertStatic(val, decimalPoints);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converts a % string back into it numerical value (0 to 1 percentage format)
            var valueString = (string)value;
            // The percent sign becomes a space, which Double.Parse allows as leading or trailing
            // white space.
            valueString = valueString.Replace('%', ' ');

            try
            {
                // Parses with the current culture, matching the text written by ConvertStatic.
                var result = Double.Parse(valueString);
                // Turns a percentage back into a fraction, so "25.6 %" gives 0.256.
                return result / 100;
            }
            catch (FormatException)
            {
                // Text that can't be parsed yields no value
                return null;
            }
        }
    }
}
