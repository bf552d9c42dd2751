// Stand-in for the IDE's binary archive reader: reads what BinaryArchiveWriter wrote. Members that
// are missing in the data keep the defaults of the type; GenericObject.AfterDeserialize is called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;

namespace PELTELOR.ElreVia.Core.Components
{
    [TypeGuid("{2f6a9c30-5b1e-4d8a-a7c2-6e0b1d3f5a12}")]
    public class BinaryArchiveReader : IArchiveReader3
    {
        private Stream _stream;
        private bool _ownsStream;
        private SharedDataStorage _storage;
        private BinaryReader _reader;
        private bool _usesStorage;
        private readonly List<object> _read = new List<object>();

        public void Initialize(Stream stream)
        {
            _stream = stream ?? throw new ArgumentNullException(nameof(stream));
            _ownsStream = false;
        }

        public void Initialize(string stFileName)
        {
            _stream = new FileStream(stFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            _ownsStream = true;
        }

        public object Load() => Read(null, null);

        public object Load(ISharedDataStorage storage) => Read(null, storage);

        public object Load(IArchiveReporter reporter) => Read(null, null);

        public object Load(ISharedDataStorage storage, IArchiveReporter reporter) => Read(null, storage);

        public void Fill(object obj) => Read(obj ?? throw new ArgumentNullException(nameof(obj)), null);

        public void Fill(object obj, ISharedDataStorage storage) => Read(obj ?? throw new ArgumentNullException(nameof(obj)), storage);

        private object Read(object target, ISharedDataStorage storage)
        {
            if (_stream == null)
                throw new InvalidOperationException("The archive reader is not initialized.");
            _storage = storage as SharedDataStorage;
            _read.Clear();
            try
            {
                using (_reader = new BinaryReader(_stream, Encoding.UTF8, true))
                {
                    byte[] magic = _reader.ReadBytes(BinaryArchiveWriter.Magic.Length);
                    if (magic.Length != BinaryArchiveWriter.Magic.Length || !((IStructuralEquatable)magic).Equals(BinaryArchiveWriter.Magic, StructuralComparisons.StructuralEqualityComparer))
                        throw new InvalidDataException("The data is not an archive.");
                    _usesStorage = _reader.ReadBoolean();
                    if (_usesStorage && _storage == null)
                        throw new InvalidDataException("The archive needs its shared data storage.");
                    return ReadValue(target);
                }
            }
            catch (EndOfStreamException ex)
            {
                throw new InvalidDataException("The archive is truncated.", ex);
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

        private string ReadString() => _usesStorage ? _storage.GetString(_reader.ReadInt32()) : _reader.ReadString();

        private Type ReadType()
        {
            switch (_reader.ReadByte())
            {
                case 1: return ArchiveFields.FindType(new Guid(_reader.ReadBytes(16)));
                case 2: return ArchiveFields.FindType(_storage.GetSchema(_reader.ReadInt32()));
                default: return ArchiveFields.FindType(_reader.ReadString());
            }
        }

        private object ReadValue(object target = null)
        {
            var tag = (ArchiveTag)_reader.ReadByte();
            switch (tag)
            {
                case ArchiveTag.Null: return null;
                case ArchiveTag.Bool: return _reader.ReadBoolean();
                case ArchiveTag.Byte: return _reader.ReadByte();
                case ArchiveTag.SByte: return _reader.ReadSByte();
                case ArchiveTag.Int16: return _reader.ReadInt16();
                case ArchiveTag.UInt16: return _reader.ReadUInt16();
                case ArchiveTag.Int32: return _reader.ReadInt32();
                case ArchiveTag.UInt32: return _reader.ReadUInt32();
                case ArchiveTag.Int64: return _reader.ReadInt64();
                case ArchiveTag.UInt64: return _reader.ReadUInt64();
                case ArchiveTag.Single: return _reader.ReadSingle();
                case ArchiveTag.Double: return _reader.ReadDouble();
                case ArchiveTag.Decimal: return _reader.ReadDecimal();
                case ArchiveTag.Char: return (char)_reader.ReadUInt16();
                case ArchiveTag.String: return ReadString();
                case ArchiveTag.Guid: return new Guid(_reader.ReadBytes(16));
                case ArchiveTag.DateTime: return DateTime.FromBinary(_reader.ReadInt64());
                case ArchiveTag.TimeSpan: return new TimeSpan(_reader.ReadInt64());
                case ArchiveTag.Version: return new Version(ReadString());
                case ArchiveTag.Type: return ReadType();
                case ArchiveTag.Bytes: return _reader.ReadBytes(_reader.ReadInt32());
                case ArchiveTag.Enum:
                {
                    Type type = ReadType();
                    return Enum.ToObject(type, _reader.ReadInt64());
                }
                case ArchiveTag.Array:
                {
                    Type element = ReadType();
                    int count = _reader.ReadInt32();
                    Array array = Array.CreateInstance(element, count);
                    for (int i = 0; i < count; i++)
                        array.SetValue(Convert(ReadValue(), element), i);
                    return array;
                }
                case ArchiveTag.Reference:
                    return _read[_reader.ReadInt32()];
                case ArchiveTag.List:
                {
                    var list = (IList)Register(Create(ReadType()));
                    int count = _reader.ReadInt32();
                    Type element = list.GetType().IsGenericType ? list.GetType().GetGenericArguments()[0] : typeof(object);
                    for (int i = 0; i < count; i++)
                        list.Add(Convert(ReadValue(), element));
                    return list;
                }
                case ArchiveTag.Dictionary:
                {
                    var dict = (IDictionary)Register(Create(ReadType()));
                    int count = _reader.ReadInt32();
                    Type[] args = dict.GetType().IsGenericType ? dict.GetType().GetGenericArguments() : new[] { typeof(object), typeof(object) };
                    for (int i = 0; i < count; i++)
                    {
                        object key = Convert(ReadValue(), args[0]);
                        dict[key] = Convert(ReadValue(), args[args.Length - 1]);
                    }
                    return dict;
                }
                case ArchiveTag.Object:
                {
                    Type type = ReadType();
                    object obj = target != null && type.IsInstanceOfType(target) ? target : Create(type);
                    if (target != null && !type.IsInstanceOfType(target))
                        throw new InvalidDataException("The archive holds a " + type.FullName + ", not a " + target.GetType().FullName + ".");
                    Register(obj);
                    var members = new Dictionary<string, ArchiveFields.Member>();
                    foreach (ArchiveFields.Member m in ArchiveFields.Get(type))
                        members[m.Name] = m;
                    int count = _reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        string name = ReadString();
                        object value = ReadValue();
                        if (members.TryGetValue(name, out ArchiveFields.Member member))
                            member.Set(obj, Convert(value, member.Type));
                    }
                    (obj as GenericObject)?.AfterDeserialize();
                    return obj;
                }
                default:
                    throw new InvalidDataException("Unknown archive tag " + (int)tag);
            }
        }

        private object Register(object obj)
        {
            if (!obj.GetType().IsValueType)
                _read.Add(obj);
            return obj;
        }

        private static object Create(Type type)
        {
            if (type.IsValueType)
                return Activator.CreateInstance(type);
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return FormatterServices.GetUninitializedObject(type);
            }
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
                return Enum.ToObject(target, value);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                return System.Convert.ChangeType(value, target);
            return value;
        }
    }
}
