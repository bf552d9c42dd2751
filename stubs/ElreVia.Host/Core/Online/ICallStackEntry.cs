// Stand-in for the IDE's call stack entry of a halted application (PELTELOR.ElreVia.Core.Online);
// declaration only.
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Core.Online
{
    public interface ICallStackEntry
    {
    }

    public interface ICallStackEntry2 : ICallStackEntry
    {
        IDataLocationInformation LocationInformation { get; }
    }
}
