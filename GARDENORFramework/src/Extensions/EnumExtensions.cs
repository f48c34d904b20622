using GARDENOR.Framework.Converters;
using System;

namespace GARDENOR.Framework.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the member's first DescriptionAttribute, else the member name.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            return EnumDisplayDescriptionConverter.GetDescription(value);
        }
    }
}
