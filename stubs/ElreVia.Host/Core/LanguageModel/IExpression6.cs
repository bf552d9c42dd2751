// Stand-in for the IDE's language-model expression, version 6 (the identifier it resolves to).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IExpression6 : IExpression5
    {
        IIdentifierInfo IdentifierInfo { get; }
    }
}
