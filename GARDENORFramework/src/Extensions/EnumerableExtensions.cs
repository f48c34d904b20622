using System.Collections.Generic;
using System.Linq;

namespace GARDENOR.Framework.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The item that occurs most often. On a tie the one met first wins; an empty sequence
        /// gives the type's default value.
        /// </summary>
        public static T FindMostCommonItem<T>(this IEnumerable<T> items)
        {
            return items.GroupBy(item => item).OrderByDescending(group => group.Count()).Select(group => group.Key).FirstOrDefault();
        }
    }
}
