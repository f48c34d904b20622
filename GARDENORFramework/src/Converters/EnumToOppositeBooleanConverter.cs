using System;
using System.Globalization;
using System.Windows.Data;

namespace GARDENOR.Framework.Converters
{
    /// <summary>
    /// RadioButtons can't be configured to be unchecked if the Binding fails to return a result.
    /// This results in the first RadioButton always being checked when the UI is initialized if
    /// the Binding is unable to get a proper result.  The way to deal with, by simply inverting
    /// the results, so that a false value results in the IsChecked property being set to true.
    /// Logically speaking, this is wrong, and the programmer needs to know that they have added this
    /// value converter to set the IsChecked property to false when the Binding returns false.
    /// </summary>
    public class EnumToOppositeBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Reuses the comparison in EnumToBooleanConverter, so it has the same null value and
        /// parameter type rules.
        /// </summary>
        private EnumToBooleanConverter _etbc = new EnumToBooleanConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any result from the inner converter is negated, so only the one matching member
            // gives false.
            return !(bool)_etbc.Convert(value, targetType, parameter, culture);                
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // Binding stays one-way, as an inverted check state cannot be mapped back to a member.
            throw new NotImplementedException();
        }
    }
}
