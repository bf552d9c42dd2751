// Stand-in for the IDE's queue class (PELTELOR.ElreVia.Utilities): a Queue<T> under the IDE's name.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Utilities
{
    public class LQueue<T> : Queue<T>
    {
        public LQueue()
        {
        }

        public LQueue(IEnumerable<T> collection) : base(collection)
        {
        }
    }
}
