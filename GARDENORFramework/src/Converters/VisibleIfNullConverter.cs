using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GARDENOR.Framework.Converters
{
    /// <summary>
    /// Converts its value to Visible if the value is null (impyling that the value has not been changed).
    /// 
    /// An opposite parameter can be used to return visible for non-null values, if desired.
    /// </summary>
    public class VisibleIfNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Only null counts as unchanged; empty strings and zero count as values.
                bool returnVisible = (value == null);

                var s = parameter as string;
                // Other parameter strings are ignored and leave the normal sense.
                if (s != null && s.Equals("opposite", StringComparison.InvariantCultureIgnoreCase))
                {
                    returnVisible = !returnVisible;
                }

                if (returnVisible)
                    return Visibility.Visible;
            }
            catch { }
            // Reached for any non-null value without "opposite", and for null with it.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("VisibleIfNullConverter can only be used OneWay.");
        }
    }
}
