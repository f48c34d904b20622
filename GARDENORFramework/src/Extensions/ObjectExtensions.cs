using System;

namespace GARDENOR.Framework.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Throws ArgumentNullException, naming the argument, when the object is null; otherwise
        /// returns it.
        /// </summary>
        public static T ThrowIfNull<T>(this T argument, string argumentName) where T : class
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName);
            }
            return argument;
        }
    }
}
