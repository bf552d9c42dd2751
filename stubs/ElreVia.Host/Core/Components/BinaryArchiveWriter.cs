// Stand-in for the IDE's binary archive writer: a plain binary form of the [DefaultSerialization]
// members of GenericObject(2) objects (types by [TypeGuid] or name, shared objects once). With a
// shared data storage, strings and type names go into its tables; with a profile, a type that the
// profile does not know throws TypeNotSerializableException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Core.Components
{
    [TypeGuid("{2f6a9c30-5b1e-4d8a-a7c2-6e0b1d3f5a11}")]
    public class BinaryArchiveWriter : IArchiveWriter2
    {
        internal static readonly byte[] Magic = Encoding.ASCII.GetBytes("EVBA1");

        private Stream _stream;
        private bool _ownsStream;
        private SharedDataStorage _storage;
        private Profile _profile;
        private BinaryWriter _writer;
        private readonly Dictionary<object, int> _written = new Dictionary<object, int>(new ReferenceComparer());

        public void Initialize(Stream stream, Encoding encoding)
        {
            _stream = stream ?? throw new ArgumentNullException(nameof(stream));
            _ownsStream = false;
        }

        public void Initialize(string stFileName, Encoding encoding)
        {
            _stream = new FileStream(stFileName, FileMode.Create, FileAccess.Write);
            _ownsStream = true;
        }

        public void Save(IArchivable obj) => Save(obj, null, null, null);

        public void Save(IArchivable obj, ISharedDataStorage storage) => Save(obj, storage, null, null);

        public void Save(IArchivable obj, Profile profile, IArchiveReporter2 reporter) => Save(obj, null, profile, reporter);

        public void Save(IArchivable obj, ISharedDataStorage storage, Profile profile, IArchiveReporter reporter)
            => Save(obj, storage, profile, reporter as IArchiveReporter2);

        public ISharedDataStorage CreateSharedDataStorage() => new SharedDataStorage();

        public void Save(IArchivable obj, ISharedDataStorage storage, Profile profile, IArchiveReporter2 reporter)
        {
            if (_stream == null)
                throw new InvalidOperationException("The archive writer is not initialized.");
            _storage = storage as SharedDataStorage;
            _profile = profile;
            _written.Clear();
            try
            {
                using (_writer = new BinaryWriter(_stream, Encoding.UTF8, true))
                {
                    _writer.Write(Magic);
                    _writer.Write(_storage != null);
                    WriteValue(obj);
                }
                _stream.Flush();
            }
            finally
            {
                if (_ownsStream)
                {
                    _stream.Dispose();
                    _stream = null;
                }
            }
        }

        private void WriteString(string s)
        {
            if (_storage != null)
                _writer.Write(_storage.AddString(s));
            else
                _writer.Write(s);
        }

        private void WriteType(Type type)
        {
            Guid typeGuid = ArchiveFields.GetTypeGuid(type);
            if (typeGuid != Guid.Empty)
            {
                if (_profile != null && !_profile.KnowsType(typeGuid))
                    throw new TypeNotSerializableException(typeGuid);
                _writer.Write((byte)1);
                _writer.Write(typeGuid.ToByteArray());
            }
            else if (_storage != null)
            {
                _writer.Write((byte)2);
                _writer.Write(_storage.AddSchema(ArchiveFields.GetTypeName(type)));
            }
            else
            {
                _writer.Write((byte)0);
                _writer.Write(ArchiveFields.GetTypeName(type));
            }
        }

        private void WriteValue(object value)
        {
            switch (value)
            {
                case null: _writer.Write((byte)ArchiveTag.Null); return;
                case bool v: _writer.Write((byte)ArchiveTag.Bool); _writer.Write(v); return;
                case byte v: _writer.Write((byte)ArchiveTag.Byte); _writer.Write(v); return;
                case sbyte v: _writer.Write((byte)ArchiveTag.SByte); _writer.Write(v); return;
                case short v: _writer.Write((byte)ArchiveTag.Int16); _writer.Write(v); return;
                case ushort v: _writer.Write((byte)ArchiveTag.UInt16); _writer.Write(v); return;
                case int v: _writer.Write((byte)ArchiveTag.Int32); _writer.Write(v); return;
                case uint v: _writer.Write((byte)ArchiveTag.UInt32); _writer.Write(v); return;
                case long v: _writer.Write((byte)ArchiveTag.Int64); _writer.Write(v); return;
                case ulong v: _writer.Write((byte)ArchiveTag.UInt64); _writer.Write(v); return;
                case float v: _writer.Write((byte)ArchiveTag.Single); _writer.Write(v); return;
                case double v: _writer.Write((byte)ArchiveTag.Double); _writer.Write(v); return;
                case decimal v: _writer.Write((byte)ArchiveTag.Decimal); _writer.Write(v); return;
                case char v: _writer.Write((byte)ArchiveTag.Char); _writer.Write((ushort)v); return;
                case string v: _writer.Write((byte)ArchiveTag.String); WriteString(v); return;
                case Guid v: _writer.Write((byte)ArchiveTag.Guid); _writer.Write(v.ToByteArray()); return;
                case DateTime v: _writer.Write((byte)ArchiveTag.DateTime); _writer.Write(v.ToBinary()); return;
                case TimeSpan v: _writer.Write((byte)ArchiveTag.TimeSpan); _writer.Write(v.Ticks); return;
                case Version v: _writer.Write((byte)ArchiveTag.Version); WriteString(v.ToString()); return;
                case Type v: _writer.Write((byte)ArchiveTag.Type); WriteType(v); return;
                case byte[] v: _writer.Write((byte)ArchiveTag.Bytes); _writer.Write(v.Length); _writer.Write(v); return;
                case Enum v:
                    _writer.Write((byte)ArchiveTag.Enum);
                    WriteType(v.GetType());
                    _writer.Write(Convert.ToInt64(v));
                    return;
                case Array v:
                    _writer.Write((byte)ArchiveTag.Array);
                    WriteType(v.GetType().GetElementType());
                    _writer.Write(v.Length);
                    foreach (object item in v)
                        WriteValue(item);
                    return;
            }
            if (_written.TryGetValue(value, out int id))
            {
                _writer.Write((byte)ArchiveTag.Reference);
                _writer.Write(id);
                return;
            }
            if (!value.GetType().IsValueType)
                _written[value] = _written.Count;
            if (value is IDictionary dict)
            {
                _writer.Write((byte)ArchiveTag.Dictionary);
                WriteType(value.GetType());
                _writer.Write(dict.Count);
                foreach (DictionaryEntry entry in dict)
                {
                    WriteValue(entry.Key);
                    WriteValue(entry.Value);
                }
                return;
            }
            if (value is IList list)
            {
                _writer.Write((byte)ArchiveTag.List);
                WriteType(value.GetType());
                _writer.Write(list.Count);
                foreach (object item in list)
                    WriteValue(item);
                return;
            }
            _writer.Write((byte)ArchiveTag.Object);
            WriteType(value.GetType());
            ArchiveFields.Member[] members = ArchiveFields.Get(value.GetType());
            _writer.Write(members.Length);
            foreach (ArchiveFields.Member member in members)
            {
                WriteString(member.Name);
                WriteValue(member.Get(value));
            }
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object x, object y) => ReferenceEquals(x, y);
            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }

    internal enum ArchiveTag : byte
    {
        Null, Bool, Byte, SByte, Int16, UInt16, Int32, UInt32, Int64, UInt64, Single, Double, Decimal, Char,
        String, Guid, DateTime, TimeSpan, Version, Type, Bytes, Enum, Array, List, Dictionary, Object, Reference,
    }
}
