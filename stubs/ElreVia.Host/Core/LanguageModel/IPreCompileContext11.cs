// Stand-in for the IDE's precompile context, version 11.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IPreCompileContext11 : IPreCompileContext
    {
    }
}
