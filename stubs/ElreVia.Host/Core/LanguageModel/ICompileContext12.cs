// Stand-in for the IDE's compile context, version 12 (PELTELOR.ElreVia.Core.LanguageModel): with the
// data manager of the application's memory areas; declaration only.
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ICompileContext12 : ICompileContext
    {
        IDataManager GetDataManager();
    }

    public interface IDataManager
    {
        IArea[] Areas { get; }
    }
}
