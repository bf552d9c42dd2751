// Stand-in for the IDE's code generator, version 2 (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ICodegenerator2 : ICodegenerator
    {
        bool SupportSetNextStatement { get; }
    }
}
