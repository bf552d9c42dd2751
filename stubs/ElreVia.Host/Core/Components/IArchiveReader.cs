// Stand-in for the IDE's archive reader interfaces (PELTELOR.ElreVia.Core.Components).
using System.IO;

namespace PELTELOR.ElreVia.Core.Components
{
    public interface IArchiveReader
    {
        void Initialize(Stream stream);
        void Initialize(string stFileName);
        object Load();
        void Fill(object obj);
    }

    public interface IArchiveReader2 : IArchiveReader
    {
        object Load(ISharedDataStorage storage);
        void Fill(object obj, ISharedDataStorage storage);
    }

    public interface IArchiveReader3 : IArchiveReader2
    {
        object Load(IArchiveReporter reporter);
        object Load(ISharedDataStorage storage, IArchiveReporter reporter);
    }
}
