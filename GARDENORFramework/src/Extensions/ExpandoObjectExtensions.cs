using System.Collections.Generic;
using System.Dynamic;

namespace GARDENOR.Framework.Extensions
{
    /// <summary>
    /// Access to an ExpandoObject's members by name, through its dictionary view.
    /// </summary>
    public static class ExpandoObjectExtensions
    {
        /// <summary>
        /// Adds the member, or overwrites it when the key already exists.
        /// </summary>
        public static void SetExpandoObjectValue(this ExpandoObject expandoObject, string key, object value)
        {
            ((IDictionary<string, object>)expandoObject)[key] = value;
        }

        /// <summary>
        /// The live key collection: it must not be enumerated while members are removed.
        /// </summary>
        public static IEnumerable<string> ExpandoObjectKeys(this ExpandoObject expandoObject)
        {
            return ((IDictionary<string, object>)expandoObject).Keys;
        }

        /// <summary>
        /// Returns false when the key was not present.
        /// </summary>
        public static bool RemoveExpandoObjectValue(this ExpandoObject expandoObject, string key)
        {
            return ((IDictionary<string, object>)expandoObject).Remove(key);
        }
    }
}
