// Stand-in for the IDE's table of the libraries a precompile context references.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILibraryTable
    {
    }
}
