// Stand-in for the IDE's compiler version manager, version 6 (PELTELOR.ElreVia.Core.LanguageModel);
// declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ICompilerVersionManager6 : ICompilerVersionManager
    {
    }
}
