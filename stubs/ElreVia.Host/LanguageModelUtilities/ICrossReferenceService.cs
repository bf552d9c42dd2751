// Stand-in for the IDE's cross-reference search of the compiler: the places of a symbol (name or
// pattern with * and ?) or of a direct address.
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.LanguageModelUtilities
{
    public interface ICrossReferenceService
    {
        ICrossReferenceNode[] FindCrossReferences(IPreCompileContext pcc, string stSymbolPattern);
        ICrossReferenceNode[] FindCrossReferencesForAddress(string stAddress);
    }
}
