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
            return type.ToString().Split('.').Last();
        }
    }
}
