// Stand-in for the IDE's compile scope, version 5 (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IScope5 : IScope { }
}
