// Stand-in for the IDE's compiler version manager.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ICompilerVersionManager
    {
        bool CompilerVersionGreaterEq(int nMajor, int nMinor, int nServicePack, int nPatch);
        event CompilerVersionChangedEventHandler CompilerVersionChanged;
    }
}
