// Stand-in for the IDE's compact XML archive reader: reads one <Object> element of
// CompactXmlArchiveWriter per Load (whitespace before it is skipped) and leaves the stream right
// after it; anything else in the stream is an InvalidDataException.
using System;
using System.IO;
using System.Text;

namespace PELTELOR.ElreVia.Core.Components
{
    [TypeGuid("{6F129F88-6420-403f-B776-7752427BD61F}")]
    public class CompactXmlArchiveReader : IArchiveReader
    {
        private Stream _stream;

        public void Initialize(Stream stream) => _stream = stream ?? throw new ArgumentNullException(nameof(stream));

        public void Initialize(string stFileName) => _stream = new MemoryStream(File.ReadAllBytes(stFileName));

        public object Load() => CreateBinaryReader().Load();

        public void Fill(object obj) => CreateBinaryReader().Fill(obj);

        private BinaryArchiveReader CreateBinaryReader()
        {
            if (_stream == null)
                throw new InvalidOperationException("The archive reader is not initialized.");
            int b = _stream.ReadByte();
            while (b == ' ' || b == '\t' || b == '\r' || b == '\n')
                b = _stream.ReadByte();
            Expect(CompactXmlArchiveWriter.StartTag, b);
            var content = new StringBuilder();
            for (b = _stream.ReadByte(); b != '<'; b = _stream.ReadByte())
            {
                if (b < 0)
                    throw new InvalidDataException("The archive ends inside an object.");
                content.Append((char)b);
            }
            Expect(CompactXmlArchiveWriter.EndTag, b);
            byte[] data;
            try { data = Convert.FromBase64String(content.ToString()); }
            catch (FormatException ex) { throw new InvalidDataException("The archive holds no object: " + ex.Message); }
            var reader = new BinaryArchiveReader();
            reader.Initialize(new MemoryStream(data));
            return reader;
        }

        /// <summary>The tag must follow in the stream; its first character was read already.</summary>
        private void Expect(string stTag, int first)
        {
            for (int i = 0; i < stTag.Length; i++)
            {
                int b = i == 0 ? first : _stream.ReadByte();
                if (b != stTag[i])
                    throw new InvalidDataException("The stream holds no object archive (" + stTag + " expected).");
            }
        }
    }
}
