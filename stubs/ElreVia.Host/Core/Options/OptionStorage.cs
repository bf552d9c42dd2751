// Stand-in for the IDE's option storage: a tree of keys with values, kept in memory for the run;
// setting a value raises OptionChanged with its key.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Options
{
    [TypeGuid("{8e0b6c1d-5a42-4f7e-b3c9-2d6a1e4f7b20}")]
    public class OptionStorage : IOptionStorage
    {
        private readonly Dictionary<OptionRoot, OptionKey> _roots = new Dictionary<OptionRoot, OptionKey>();

        public event OptionEventHandler OptionChanged;

        public IOptionKey GetRootKey(OptionRoot root)
        {
            lock (_roots)
            {
                if (!_roots.TryGetValue(root, out OptionKey key))
                    _roots[root] = key = new OptionKey(this, root.ToString());
                return key;
            }
        }

        private class OptionKey : IOptionKey
        {
            private readonly OptionStorage _storage;
            private readonly Dictionary<string, OptionKey> _subKeys = new Dictionary<string, OptionKey>(StringComparer.OrdinalIgnoreCase);
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            public OptionKey(OptionStorage storage, string stName) { _storage = storage; Name = stName; }

            public string Name { get; }

            public IOptionKey CreateSubKey(string stName)
            {
                lock (_subKeys)
                {
                    if (!_subKeys.TryGetValue(stName, out OptionKey key))
                        _subKeys[stName] = key = new OptionKey(_storage, Name + "/" + stName);
                    return key;
                }
            }

            public IOptionKey OpenSubKey(string stName)
            {
                lock (_subKeys)
                    return _subKeys.TryGetValue(stName, out OptionKey key) ? key : null;
            }

            public bool HasValue(string stName, Type type)
            {
                lock (_values)
                    return _values.TryGetValue(stName, out object value) && value != null && type.IsInstanceOfType(value);
            }

            public object this[string stName]
            {
                get { lock (_values) return _values.TryGetValue(stName, out object value) ? value : null; }
                set
                {
                    lock (_values)
                        _values[stName] = value;
                    _storage.OptionChanged?.Invoke(_storage, new OptionEventArgs(this));
                }
            }
        }
    }
}
