/*
 * Turns a bool into a Visibility for one-way bindings. The parameter strings "opposite", "hidden"
 * and "oppositehidden" (case-insensitive) invert the value and/or choose Hidden instead of
 * Collapsed for false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GARDENOR.Framework.Converters
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
          object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                try
                {
                    // A value that is not a bool throws InvalidCastException here; the empty catch
                    // swallows it, so the method returns Collapsed.
                    var v = (bool)value;
                    var param = parameter as string;

                    // For example, true with "oppositehidden" becomes false, and the false branch
                    // then returns Hidden.
                    if (param != null && (param.Equals("opposite", StringComparison.InvariantCultureIgnoreCase)
                                          || param.Equals("oppositehidden", StringComparison.InvariantCultureIgnoreCase)))
                        v = !v;
                    if (v)
                        return Visibility.Visible;
                    else
                        return (param != null && (param.Equals("hidden", StringComparison.InvariantCultureIgnoreCase)
                                                  || param.Equals("oppositehidden", StringComparison.InvariantCultureIgnoreCase)))
                            ? Visibility.Hidden : Visibility.Collapsed;
                }
                catch { }
            }
            // A null value gives Collapsed even when "hidden" is passed.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
