using System;
using System.ComponentModel;

namespace GARDENOR.Framework.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the member's first DescriptionAttribute, else the member name (as
        /// EnumDisplayDescriptionConverter.GetDescription).
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }
    }
}
