// Stand-in for the IDE's code of a compiled POU (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ICompiledCode
    {
        IDataLocation Location { get; }
    }
}
