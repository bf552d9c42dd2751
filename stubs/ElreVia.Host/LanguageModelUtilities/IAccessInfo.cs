// Stand-in for the IDE's access information of a cross reference.
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.LanguageModelUtilities
{
    public interface IAccessInfo
    {
        ISourcePosition Position { get; }
        AccessFlag Access { get; }
    }
}
