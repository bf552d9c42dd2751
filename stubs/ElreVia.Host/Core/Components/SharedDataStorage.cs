// Stand-in for the IDE's shared data storage: a string table that the binary archive writes
// strings into (objects then store their index) and a schema table of the stored type names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PELTELOR.ElreVia.Core.Components
{
    [TypeGuid("{9b3c4e51-2a6d-4f70-8e1b-3c5d7f9a0b21}")]
    public class SharedDataStorage : ISharedDataStorage2
    {
        private readonly List<string> _strings = new List<string>();
        private readonly Dictionary<string, int> _stringIndex = new Dictionary<string, int>(StringComparer.Ordinal);
        private readonly List<string> _schemas = new List<string>();
        private readonly Dictionary<string, int> _schemaIndex = new Dictionary<string, int>(StringComparer.Ordinal);

        internal int AddString(string s) => Add(_strings, _stringIndex, s);

        internal string GetString(int index) => _strings[index];

        internal int AddSchema(string s) => Add(_schemas, _schemaIndex, s);

        internal string GetSchema(int index) => _schemas[index];

        private static int Add(List<string> list, Dictionary<string, int> index, string s)
        {
            lock (list)
            {
                if (!index.TryGetValue(s, out int i))
                {
                    i = list.Count;
                    list.Add(s);
                    index[s] = i;
                }
                return i;
            }
        }

        public void Load(Stream stringTable, Stream schemaTable)
        {
            Read(stringTable, _strings, _stringIndex);
            Read(schemaTable, _schemas, _schemaIndex);
        }

        public void Save(Stream stringTable, Stream schemaTable)
        {
            Write(stringTable, _strings);
            Write(schemaTable, _schemas);
        }

        private static void Read(Stream stream, List<string> list, Dictionary<string, int> index)
        {
            list.Clear();
            index.Clear();
            using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                    Add(list, index, reader.ReadString());
            }
        }

        private static void Write(Stream stream, List<string> list)
        {
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                lock (list)
                {
                    writer.Write(list.Count);
                    foreach (string s in list)
                        writer.Write(s);
                }
            }
        }

        public void GetStatistics(out int stringCountTotal, out int stringLengthTotal, out int stringCountUnused,
            out int stringLengthUnused, out int schemaCountTotal, out int schemaCountUnused, out bool compacted)
        {
            stringCountTotal = _strings.Count;
            stringLengthTotal = 0;
            foreach (string s in _strings)
                stringLengthTotal += s.Length;
            stringCountUnused = 0;
            stringLengthUnused = 0;
            schemaCountTotal = _schemas.Count;
            schemaCountUnused = 0;
            compacted = false;
        }

        /// <summary>Stored objects keep their indexes, so the tables are never compacted.</summary>
        public void CompactTables()
        {
        }
    }
}
