// Stand-in for the IDE's tagged service writer (PELTELOR.ElreVia.Core.Online). It builds a plain
// frame that the stand-in device (and ServiceReader) parse:
//   header: ushort protocol, ushort header size (16), ushort service group, ushort service id,
//           uint session id, uint content size;
//   tag:    uint tag id, uint content size, content. A tag whose id has bit 0x80 set is complex
//           (its content is tags), any other holds data.
// All numbers in the given byte order. Writing beyond the buffer size throws EndOfBufferException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PELTELOR.ElreVia.Core.Online
{
    public class TaggedServiceWriter : ITaggedServiceWriter
    {
        public const int HeaderSize = 16;
        public const int TagHeaderSize = 8;

        private readonly int _nBufferSize;
        private readonly ushort _usProtocol;
        private readonly TargetByteOrder _byteOrder;
        private readonly ComplexNode _root;

        public TaggedServiceWriter(int nBufferSize, ushort usProtocol, TargetByteOrder byteOrder, long lServiceGroup, ushort usServiceId, uint ulSessionId)
        {
            _nBufferSize = nBufferSize;
            _usProtocol = usProtocol;
            _byteOrder = byteOrder;
            ServiceGroup = (ushort)lServiceGroup;
            ServiceId = usServiceId;
            SessionId = ulSessionId;
            _root = new ComplexNode(this, 0);
        }

        public ushort ServiceGroup { get; }
        public ushort ServiceId { get; }
        public uint SessionId { get; set; }

        public int Size => HeaderSize + _root.ContentSize;
        public int AvailableBytes => Math.Max(0, _nBufferSize - Size);
        public int Count => _root.Count;

        public IComplexNodeWriter AddComplexTag(int nTagId) => _root.AddComplexTag(nTagId);
        public IDataNodeWriter AddDataTag(int nTagId, ContentAlignment alignment) => _root.AddDataTag(nTagId, alignment);
        public void RemoveAt(int nIndex) => _root.RemoveAt(nIndex);

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Order(BitConverter.GetBytes(_usProtocol)));
            writer.Write(Order(BitConverter.GetBytes((ushort)HeaderSize)));
            writer.Write(Order(BitConverter.GetBytes(ServiceGroup)));
            writer.Write(Order(BitConverter.GetBytes(ServiceId)));
            writer.Write(Order(BitConverter.GetBytes(SessionId)));
            writer.Write(Order(BitConverter.GetBytes((uint)_root.ContentSize)));
            _root.WriteContent(writer);
        }

        public byte[] ToArray()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                WriteTo(new BinaryWriter(ms));
                return ms.ToArray();
            }
        }

        internal byte[] Order(byte[] bytes)
        {
            if ((_byteOrder == TargetByteOrder.BigEndian) == BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return bytes;
        }

        private void Reserve(int nBytes)
        {
            if ((long)Size + nBytes > _nBufferSize)
                throw new EndOfBufferException();
        }

        private abstract class Node
        {
            protected readonly TaggedServiceWriter _writer;
            public readonly uint TagId;
            protected Node(TaggedServiceWriter writer, int nTagId) { _writer = writer; TagId = (uint)nTagId; }
            public abstract int ContentSize { get; }
            public abstract void WriteContent(BinaryWriter writer);
            public void WriteTag(BinaryWriter writer)
            {
                writer.Write(_writer.Order(BitConverter.GetBytes(TagId)));
                writer.Write(_writer.Order(BitConverter.GetBytes((uint)ContentSize)));
                WriteContent(writer);
            }
        }

        private class ComplexNode : Node, IComplexNodeWriter
        {
            private readonly List<Node> _children = new List<Node>();
            public ComplexNode(TaggedServiceWriter writer, int nTagId) : base(writer, nTagId) { }

            public override int ContentSize
            {
                get { int n = 0; foreach (Node c in _children) n += TagHeaderSize + c.ContentSize; return n; }
            }

            public int Count => _children.Count;
            public int AvailableBytes => _writer.AvailableBytes;

            public IComplexNodeWriter AddComplexTag(int nTagId)
            {
                _writer.Reserve(TagHeaderSize);
                ComplexNode node = new ComplexNode(_writer, nTagId);
                _children.Add(node);
                return node;
            }

            public IDataNodeWriter AddDataTag(int nTagId, ContentAlignment alignment)
            {
                _writer.Reserve(TagHeaderSize);
                DataNode node = new DataNode(_writer, nTagId);
                _children.Add(node);
                return node;
            }

            public void RemoveAt(int nIndex) => _children.RemoveAt(nIndex);

            public override void WriteContent(BinaryWriter writer)
            {
                foreach (Node c in _children)
                    c.WriteTag(writer);
            }

            public void WriteTo(BinaryWriter writer) => WriteTag(writer);
        }

        private class DataNode : Node, IDataNodeWriter
        {
            private readonly MemoryStream _content = new MemoryStream();
            public DataNode(TaggedServiceWriter writer, int nTagId) : base(writer, nTagId) { }

            public override int ContentSize => (int)_content.Length;
            public int AvailableBytes => _writer.AvailableBytes & ~3;

            private void Put(byte[] bytes, int nOffset, int nCount)
            {
                _writer.Reserve(nCount);
                _content.Write(bytes, nOffset, nCount);
            }

            private void PutOrdered(byte[] bytes) => Put(_writer.Order(bytes), 0, bytes.Length);

            public void Write(byte value) => Put(new[] { value }, 0, 1);
            public void Write(short value) => PutOrdered(BitConverter.GetBytes(value));
            public void Write(ushort value) => PutOrdered(BitConverter.GetBytes(value));
            public void Write(int value) => PutOrdered(BitConverter.GetBytes(value));
            public void Write(uint value) => PutOrdered(BitConverter.GetBytes(value));
            public void Write(long value) => PutOrdered(BitConverter.GetBytes(value));
            public void Write(ulong value) => PutOrdered(BitConverter.GetBytes(value));
            public void Write(byte[] value) => Put(value, 0, value.Length);
            public void Write(byte[] value, int nOffset, int nCount) => Put(value, nOffset, nCount);

            public void Write(string value, Encoding encoding)
            {
                byte[] text = encoding.GetBytes(value ?? string.Empty);
                byte[] zero = encoding.GetBytes("\0");
                _writer.Reserve(text.Length + zero.Length);
                Put(text, 0, text.Length);
                Put(zero, 0, zero.Length);
            }

            public void AlignWithFillByte(byte fill)
            {
                int nPad = (4 - (int)(_content.Length % 4)) % 4;
                _writer.Reserve(nPad);
                for (int i = 0; i < nPad; i++)
                    _content.WriteByte(fill);
            }

            public override void WriteContent(BinaryWriter writer) => writer.Write(_content.ToArray());
        }
    }
}
