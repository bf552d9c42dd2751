// Stand-in for the IDE's array helper (PELTELOR.ElreVia.Utilities).
using System;
using System.Linq;

namespace PELTELOR.ElreVia.Utilities
{
    public static class ArrayHelper
    {
        /// <summary>Element-wise equality; two nulls are equal.</summary>
        public static bool Equals<T>(T[] a, T[] b)
        {
            if (a == null || b == null)
                return a == null && b == null;
            return a.SequenceEqual(b);
        }
    }
}
