// Stand-in for the IDE's collection and number helpers (PELTELOR.ElreVia.Utilities): extension methods
// the parts call on collections, sequences and values.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Utilities
{
    public static class CollectionExtensions
    {
        /// <summary>Adds every item (a set keeps one of each).</summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
                collection.Add(item);
        }

        public static LList<T> ToLList<T>(this IEnumerable<T> items) => new LList<T>(items);

        /// <summary>The value as a sequence of one.</summary>
        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            yield return item;
        }

        /// <summary>The upper 16 bits.</summary>
        public static ushort GetHighWord(this uint value) => (ushort)(value >> 16);
    }
}
