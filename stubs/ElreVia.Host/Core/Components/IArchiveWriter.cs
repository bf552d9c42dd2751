// Stand-in for the IDE's archive writer interfaces (PELTELOR.ElreVia.Core.Components).
using System.IO;
using System.Text;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Core.Components
{
    public interface IArchiveWriter
    {
        void Initialize(Stream stream, Encoding encoding);
        void Initialize(string stFileName, Encoding encoding);
        void Save(IArchivable obj);
    }

    public interface IArchiveWriter2 : IArchiveWriter
    {
        void Save(IArchivable obj, ISharedDataStorage storage);
        /// <summary>Stores for another profile; a type the profile does not know throws TypeNotSerializableException.</summary>
        void Save(IArchivable obj, ISharedDataStorage storage, Profile profile, IArchiveReporter2 reporter);
        void Save(IArchivable obj, Profile profile, IArchiveReporter2 reporter);
        void Save(IArchivable obj, ISharedDataStorage storage, Profile profile, IArchiveReporter reporter);
        /// <summary>A storage for strings and type names shared by several archives.</summary>
        ISharedDataStorage CreateSharedDataStorage();
    }

    public interface IArchiveWriter4 : IArchiveWriter2
    {
        bool ForceNonGenericCollectionSerialization { get; set; }
    }
}
