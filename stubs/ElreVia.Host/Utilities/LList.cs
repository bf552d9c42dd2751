// Stand-in for the IDE's list class (PELTELOR.ElreVia.Utilities): a List<T> under the IDE's name.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Utilities
{
    public class LList<T> : List<T>
    {
        public LList()
        {
        }

        public LList(int capacity) : base(capacity)
        {
        }

        public LList(IEnumerable<T> collection) : base(collection)
        {
        }
    }
}
