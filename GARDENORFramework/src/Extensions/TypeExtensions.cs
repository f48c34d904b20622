using System;
using System.Linq;
using System.Reflection;

namespace GARDENOR.Framework.Extensions
{
    /// <summary>
    /// Helpers that read names from System.Type.
    /// </summary>
    public static class TypeExtensions
    {
        // Returns the name of the class (without the namespace)
        public static string SimplifiedTypeName(this Type type)
        {
            // Removes all namespaces from the type
            // Return only the last entry from the split, which is the component without the namespace.
            // A generic type's text ends in its type arguments, so its own Name (such as List`1) is used.
            return type.IsGenericType ? type.Name : type.ToString().Split('.').Last();
        }
    }
}
