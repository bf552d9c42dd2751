// Stand-in for the IDE's option storage: a tree of keys with values, kept in memory for the run;
// setting a value raises OptionChanged with its key. With File set, text and text-list values are
// kept in that file (read when a storage first hands out a root, written on every change).
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Options
{
    [TypeGuid("{8e0b6c1d-5a42-4f7e-b3c9-2d6a1e4f7b20}")]
    public class OptionStorage : IOptionStorage
    {
        private readonly Dictionary<OptionRoot, OptionKey> _roots = new Dictionary<OptionRoot, OptionKey>();

        private bool _bLoaded;

        public event OptionEventHandler OptionChanged;

        /// <summary>The file that keeps the text and text-list values between runs; null keeps them in memory.</summary>
        public static string File { get; set; }

        public IOptionKey GetRootKey(OptionRoot root)
        {
            lock (_roots)
            {
                if (!_bLoaded)
                    Load();
                if (!_roots.TryGetValue(root, out OptionKey key))
                    _roots[root] = key = new OptionKey(this, root.ToString());
                return key;
            }
        }

        public class SavedValue
        {
            public string Key, Name;
            public bool IsList;
            public string[] Values;
        }

        private static readonly System.Xml.Serialization.XmlSerializer s_serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<SavedValue>));

        private void Load()
        {
            _bLoaded = true;
            if (File == null || !System.IO.File.Exists(File))
                return;
            List<SavedValue> saved;
            using (var stream = System.IO.File.OpenRead(File))
                saved = (List<SavedValue>)s_serializer.Deserialize(stream);
            foreach (SavedValue value in saved)
            {
                string[] path = value.Key.Split('/');
                OptionRoot root = (OptionRoot)Enum.Parse(typeof(OptionRoot), path[0]);
                if (!_roots.TryGetValue(root, out OptionKey key))
                    _roots[root] = key = new OptionKey(this, root.ToString());
                for (int i = 1; i < path.Length; i++)
                    key = (OptionKey)key.CreateSubKey(path[i]);
                key.Values[value.Name] = value.IsList ? (object)(value.Values ?? new string[0]) : value.Values?.FirstOrDefault();
            }
        }

        private void Save()
        {
            if (File == null)
                return;
            var saved = new List<SavedValue>();
            lock (_roots)
                foreach (OptionKey root in _roots.Values)
                    root.Collect(saved);
            using (var stream = System.IO.File.Create(File))
                s_serializer.Serialize(stream, saved);
        }

        private class OptionKey : IOptionKey
        {
            private readonly OptionStorage _storage;
            private readonly Dictionary<string, OptionKey> _subKeys = new Dictionary<string, OptionKey>(StringComparer.OrdinalIgnoreCase);
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            internal Dictionary<string, object> Values => _values;

            internal void Collect(List<SavedValue> saved)
            {
                lock (_values)
                    foreach (KeyValuePair<string, object> value in _values)
                        if (value.Value is string || value.Value is string[])
                            saved.Add(new SavedValue { Key = Name, Name = value.Key, IsList = value.Value is string[], Values = value.Value as string[] ?? new[] { (string)value.Value } });
                lock (_subKeys)
                    foreach (OptionKey key in _subKeys.Values)
                        key.Collect(saved);
            }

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
                    _storage.Save();
                    _storage.OptionChanged?.Invoke(_storage, new OptionEventArgs(this));
                }
            }
        }
    }
}
