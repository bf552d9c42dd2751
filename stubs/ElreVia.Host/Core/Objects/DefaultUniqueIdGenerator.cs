// Stand-in for the IDE's default id generator of objects (PELTELOR.ElreVia.Core.Objects): hands out
// ids above the highest one used and stores the used ids as text (a list of numbers).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PELTELOR.ElreVia.Core.Objects
{
    public class DefaultUniqueIdGenerator
    {
        private readonly SortedSet<long> _used = new SortedSet<long>();

        public void Reset() => _used.Clear();

        public long GetNext(bool bMarkAsUsed)
        {
            long nId = _used.Count == 0 ? 1 : _used.Max + 1;
            if (bMarkAsUsed)
                _used.Add(nId);
            return nId;
        }

        public void Use(long nId) => _used.Add(nId);

        public bool IsUsed(long nId) => _used.Contains(nId);

        public string StoreToString() => string.Join(",", _used.Select(n => n.ToString(CultureInfo.InvariantCulture)));

        public void RestoreFromString(string st)
        {
            _used.Clear();
            foreach (string part in (st ?? string.Empty).Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
                _used.Add(long.Parse(part, CultureInfo.InvariantCulture));
        }
    }
}
