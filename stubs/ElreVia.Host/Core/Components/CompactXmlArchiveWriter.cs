// Stand-in for the IDE's compact XML archive writer (the format of copy streams and .export
// files): each saved object becomes one element <Object>...</Object> holding the stand-in's binary
// archive of it in base64, with no whitespace around it. Real product archives are not this format.
using System;
using System.IO;
using System.Text;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Core.Components
{
    [TypeGuid("{47B44770-18B8-4f47-92CC-AD8DD6B5B1B9}")]
    public class CompactXmlArchiveWriter : IArchiveWriter2
    {
        internal const string StartTag = "<Object>";
        internal const string EndTag = "</Object>";

        private Stream _stream;
        private bool _bOwnsStream;

        public void Initialize(Stream stream, Encoding encoding)
        {
            _stream = stream ?? throw new ArgumentNullException(nameof(stream));
            _bOwnsStream = false;
        }

        public void Initialize(string stFileName, Encoding encoding)
        {
            _stream = new FileStream(stFileName, FileMode.Create, FileAccess.Write);
            _bOwnsStream = true;
        }

        public void Save(IArchivable obj) => Save(obj, null, null, (IArchiveReporter2)null);

        public void Save(IArchivable obj, ISharedDataStorage storage) => Save(obj, storage, null, (IArchiveReporter2)null);

        public void Save(IArchivable obj, Profile profile, IArchiveReporter2 reporter) => Save(obj, null, profile, reporter);

        public void Save(IArchivable obj, ISharedDataStorage storage, Profile profile, IArchiveReporter reporter)
            => Save(obj, storage, profile, reporter as IArchiveReporter2);

        public ISharedDataStorage CreateSharedDataStorage() => new SharedDataStorage();

        /// <summary>The element holds all it needs, so a shared data storage is not used.</summary>
        public void Save(IArchivable obj, ISharedDataStorage storage, Profile profile, IArchiveReporter2 reporter)
        {
            if (_stream == null)
                throw new InvalidOperationException("The archive writer is not initialized.");
            try
            {
                using (var binary = new MemoryStream())
                {
                    var writer = new BinaryArchiveWriter();
                    writer.Initialize(binary, Encoding.UTF8);
                    writer.Save(obj, null, profile, reporter);
                    byte[] element = Encoding.ASCII.GetBytes(StartTag + Convert.ToBase64String(binary.ToArray()) + EndTag);
                    _stream.Write(element, 0, element.Length);
                    _stream.Flush();
                }
            }
            finally
            {
                if (_bOwnsStream)
                {
                    _stream.Dispose();
                    _stream = null;
                }
            }
        }
    }
}
