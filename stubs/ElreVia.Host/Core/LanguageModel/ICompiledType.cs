// Stand-in for the IDE's compiled (typified) language-model type.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ICompiledType : IType
    {
        ICompiledType BaseType { get; }
        ICompiledType DeRefType { get; }
    }
}
