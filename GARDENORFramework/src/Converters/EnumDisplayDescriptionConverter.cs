using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GARDENOR.Framework.Converters
{
    /// <summary>
    /// Single-value form lists an enum type's members with descriptions for a ComboBox; multi-value
    /// form describes one member of a given enum type.
    /// </summary>
    public class EnumDisplayDescriptionConverter : IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// Used to get a List of key/value pairs to bind to the ItemsSource of a ComboBox. The key
        /// of the key/value pair is an Enum which describes the combo selection options (i.e., more
        /// descriptive names than what appears in the code). The enum is also defined to carry metadata
        /// describing the type. This function extracts the Type information from the Enum's metadata.
        /// The key in the key/value pair is used to bind to the SelectedItem in ComboBox.
        /// The value is used for the Display path in the ComboBox.
        /// </summary>
        /// <param name="value">value contains Enum's Type information</param>
        /// <param name="targetType">ignored</param>
        /// <param name="parameter">ignored</param>
        /// <param name="culture">ignored</param>
        /// <returns>list of key(enum values), value(description strings)</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a Type throws InvalidCastException on this cast before the check
            // below, so only a null value returns null.
            var Enumtype = (Type)value;

            if (Enumtype is Type == false)
                return null;

            var comboValues = new List<KeyValuePair<Enum, String>>();
            // Enum.GetValues throws ArgumentException when the Type is not an enum.
            var values = Enum.GetValues(Enumtype);

            // Each enum is then converted to a string that holds
            // the enum's description value (defined by the associated metadata).
            for (var i = 0; i < values.Length; i++)
            {
                var constantValue = (Enum)values.GetValue(i);
                // Members keep the order Enum.GetValues gives, which is sorted by underlying
                // value, not by declaration order.
                comboValues.Add(new KeyValuePair<Enum, String>(constantValue, GetDescription(constantValue)));
            }

            return comboValues;
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #region IMultiValueConverter

        /// <summary>
        /// Converts an enum value to the string description set on the enum via the
        /// DescriptionAttribute.  If the enum member carries no DescriptionAttribute, its name is used.
        /// </summary>
        /// <param name="values">
        /// Contains the following array of parameters to convert: the enum's type information
        /// and the enum value to describe.
        /// </param>
        /// <param name="targetType">ignored</param>
        /// <param name="parameter">ignored</param>
        /// <param name="culture">ignored</param>
        /// <returns>The description of the enum value.</returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Extra entries past the second are ignored.
            if (values.Length < 2)
                throw new ArgumentException("2 parameters are required for EnumDisplayDescriptionConverter");

            // S1: Get a handle to the enum
            var Enumtype = (Type)values[0];

            // S2: Verify the enum type
            if (Enumtype is Type == false)
                throw new ArgumentException("value is not an enum type: " + values[0]);

            // Ignore not set values, they may occur on XAML
            if (values[1] == DependencyProperty.UnsetValue)
            {
                // Bindings that are not resolved yet pass UnsetValue, so an empty text is shown
                // instead of an exception.
                return "";
            }

            // S3: Verify the enum value type
            var value = (Enum)values[1];

            // Only a null second value reaches this throw; a value of another type fails on the
            // cast above.
            if (value == null)
                throw new ArgumentException("value is not an enum value: " + values[1]);

            // Result is not used; the description depends only on the value's own type, not on
            // values[0].
            var _values = Enum.GetValues(Enumtype);

            return GetDescription(value);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion 

        /// <summary>
        /// Uses the first DescriptionAttribute on the member, falling back to the member name.
        /// </summary>
        public static string GetDescription(Enum value)
        {
            // There are enumerated types within the calculation engine that don't make use of the DescriptionAttributes.  Those classes
            // wouldn't be good candidates for using this converter, but if they are used, then this function falls back to the enum's name.
            var attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }

    }
}
