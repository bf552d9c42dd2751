// Stand-in for the IDE's precompile context, version 12.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IPreCompileContext12 : IPreCompileContext11
    {
    }
}
