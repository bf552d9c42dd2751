// Stand-in for the IDE's dictionary class (PELTELOR.ElreVia.Utilities): a Dictionary under the IDE's name.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Utilities
{
    public class LDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public LDictionary()
        {
        }

        public LDictionary(IEqualityComparer<TKey> comparer) : base(comparer)
        {
        }

        public LDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
        {
        }
    }
}
