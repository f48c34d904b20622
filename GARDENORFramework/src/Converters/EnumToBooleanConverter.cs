/*
 * Checks a radio button when the bound enum equals its parameter, and writes the parameter back
 * when the button is checked.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GARDENOR.Framework.Converters
{
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            return value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // Unchecking returns DoNothing, so the source keeps the value the newly checked button
            // wrote.
            return value.Equals(false) ? Binding.DoNothing : parameter;
        }
    }
}
