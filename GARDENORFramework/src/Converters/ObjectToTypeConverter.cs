using System;
using System.Globalization;
using System.Windows.Data;

namespace GARDENOR.Framework.Converters
{
    /// <summary>
    /// Converts an Object into its Type to display in a textbox.
    /// </summary>
    public class ObjectToTypeConverter : IValueConverter
    {
        /// <summary>
        /// For a textbox the returned Type appears as its full name through Type.ToString.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null gives null rather than a type, so the textbox stays empty.
            return value != null ? value.GetType() : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
