// Stand-in for the IDE's zip library (PELTELOR.ElreVia.Compression.Zip): writes a zip file entry by
// entry, on System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace PELTELOR.ElreVia.Compression.Zip
{
    public class ZipOutputStream : Stream
    {
        private readonly ZipArchive _archive;
        private Stream _current;

        public ZipOutputStream(Stream baseStream)
        {
            _archive = new ZipArchive(baseStream, ZipArchiveMode.Create, true);
        }

        public void PutNextEntry(ZipEntry entry)
        {
            _current?.Dispose();
            ZipArchiveEntry archiveEntry = _archive.CreateEntry(entry.Name);
            archiveEntry.LastWriteTime = entry.DateTime;
            _current = archiveEntry.Open();
        }

        public override void Write(byte[] buffer, int offset, int count) => _current.Write(buffer, offset, count);

        public override void Flush() => _current?.Flush();

        /// <summary>Ends the last entry and writes the zip directory.</summary>
        public void Finish()
        {
            _current?.Dispose();
            _current = null;
            _archive.Dispose();
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new System.NotSupportedException();
        public override long Position { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
        public override int Read(byte[] buffer, int offset, int count) => throw new System.NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new System.NotSupportedException();
        public override void SetLength(long value) => throw new System.NotSupportedException();
    }
}
