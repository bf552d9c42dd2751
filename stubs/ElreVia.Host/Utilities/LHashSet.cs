// Stand-in for the IDE's hash set class: a HashSet<T> under the IDE's name.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Utilities
{
    public class LHashSet<T> : HashSet<T>
    {
        public LHashSet()
        {
        }

        public LHashSet(IEnumerable<T> collection) : base(collection)
        {
        }
    }
}
