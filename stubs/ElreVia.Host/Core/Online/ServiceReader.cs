// Stand-in for the IDE's service reader (PELTELOR.ElreVia.Core.Online): parses a frame in the
// plain format that TaggedServiceWriter writes (see there) into its tags.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PELTELOR.ElreVia.Core.Online
{
    public class ServiceReader : IServiceReader
    {
        private readonly List<IServiceTagReader> _tags;

        /// <summary>Parses the frame that starts at the stream's position.</summary>
        public ServiceReader(BinaryReader reader, TargetByteOrder byteOrder)
        {
            ByteOrder = byteOrder;
            Protocol = (ushort)Number(reader.ReadBytes(2));
            int nHeader = (int)Number(reader.ReadBytes(2));
            ServiceGroup = (ushort)Number(reader.ReadBytes(2));
            ServiceId = (ushort)Number(reader.ReadBytes(2));
            SessionId = (uint)Number(reader.ReadBytes(4));
            int nContent = (int)Number(reader.ReadBytes(4));
            reader.ReadBytes(nHeader - TaggedServiceWriter.HeaderSize);
            byte[] content = reader.ReadBytes(nContent);
            if (content.Length != nContent)
                throw new EndOfStreamException("Truncated service frame.");
            _tags = ParseTags(content, 0, content.Length);
        }

        public ServiceReader(byte[] frame, TargetByteOrder byteOrder)
            : this(new BinaryReader(new MemoryStream(frame)), byteOrder) { }

        public TargetByteOrder ByteOrder { get; }
        public ushort Protocol { get; }
        public ushort ServiceGroup { get; }
        public ushort ServiceId { get; }
        public uint SessionId { get; }
        public IServiceHeader Header => new ServiceHeader(ServiceGroup, ServiceId);

        public IEnumerator<IServiceTagReader> GetEnumerator() => _tags.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private ulong Number(byte[] bytes)
        {
            if (ByteOrder == TargetByteOrder.BigEndian)
                Array.Reverse(bytes);
            ulong value = 0;
            for (int i = bytes.Length - 1; i >= 0; i--)
                value = (value << 8) | bytes[i];
            return value;
        }

        private List<IServiceTagReader> ParseTags(byte[] data, int nStart, int nEnd)
        {
            List<IServiceTagReader> tags = new List<IServiceTagReader>();
            int i = nStart;
            while (i + TaggedServiceWriter.TagHeaderSize <= nEnd)
            {
                uint tagId = (uint)Number(Slice(data, i, 4));
                int nSize = (int)Number(Slice(data, i + 4, 4));
                i += TaggedServiceWriter.TagHeaderSize;
                if (nSize < 0 || i + nSize > nEnd)
                    throw new InvalidDataException("Malformed tag " + tagId + ".");
                tags.Add(new TagReader(this, tagId, data, i, nSize));
                i += nSize;
            }
            return tags;
        }

        private static byte[] Slice(byte[] data, int nStart, int nCount)
        {
            byte[] result = new byte[nCount];
            Array.Copy(data, nStart, result, 0, nCount);
            return result;
        }

        private class TagReader : IServiceTagReader
        {
            private readonly ServiceReader _owner;
            private readonly byte[] _data;
            private readonly int _nStart;
            private readonly int _nSize;
            private int _nPos;
            private List<IServiceTagReader> _children;

            public TagReader(ServiceReader owner, uint tagId, byte[] data, int nStart, int nSize)
            {
                _owner = owner; TagId = tagId; _data = data; _nStart = nStart; _nSize = nSize;
            }

            public uint TagId { get; }
            public bool IsDataTag => (TagId & 0x80) == 0;
            public int UnreadContentSize => _nSize - _nPos;

            public IEnumerator<IServiceTagReader> GetEnumerator()
            {
                if (_children == null)
                    _children = IsDataTag ? new List<IServiceTagReader>() : _owner.ParseTags(_data, _nStart, _nStart + _nSize);
                return _children.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

            IServiceTagEnumerator IServiceTagReader.GetEnumerator() => new TagEnumerator(GetEnumerator());

            private class TagEnumerator : IServiceTagEnumerator
            {
                private readonly IEnumerator<IServiceTagReader> _inner;
                public TagEnumerator(IEnumerator<IServiceTagReader> inner) { _inner = inner; }
                public IServiceTagReader Current => _inner.Current;
                object IEnumerator.Current => _inner.Current;
                public bool MoveNext() => _inner.MoveNext();
                public void Reset() => _inner.Reset();
                public void Dispose() => _inner.Dispose();
            }

            private byte[] Take(int nCount)
            {
                if (nCount > UnreadContentSize)
                    throw new EndOfStreamException("Tag " + TagId + " has no more content.");
                byte[] result = Slice(_data, _nStart + _nPos, nCount);
                _nPos += nCount;
                return result;
            }

            public byte ReadByte() => Take(1)[0];
            public short ReadShort() => (short)_owner.Number(Take(2));
            public ushort ReadUShort() => (ushort)_owner.Number(Take(2));
            public int ReadInt() => (int)_owner.Number(Take(4));
            public uint ReadUInt() => (uint)_owner.Number(Take(4));
            public long ReadLong() => (long)_owner.Number(Take(8));
            public byte[] ReadBytes() => Take(UnreadContentSize);
            public byte[] ReadBytes(int nCount) => Take(nCount);

            public string ReadString(Encoding encoding)
            {
                int nChar = encoding.GetByteCount("\0");
                int nLen = 0;
                while (nLen + nChar <= UnreadContentSize && !IsZero(_nStart + _nPos + nLen, nChar))
                    nLen += nChar;
                string text = encoding.GetString(Take(nLen));
                if (UnreadContentSize >= nChar)
                    Take(nChar);
                return text;
            }

            private bool IsZero(int nAt, int nCount)
            {
                for (int i = 0; i < nCount; i++)
                    if (_data[nAt + i] != 0)
                        return false;
                return true;
            }
        }
    }
}
