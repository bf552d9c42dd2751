// Stand-in for the IDE's language-model builder, version 9 (PELTELOR.ElreVia.Core.LanguageModel):
// builds expressions; declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILanguageModelBuilder9 : ILanguageModelBuilder8
    {
        ICompiledType CreateSimpleType(TypeClass typeClass);
        IExpression CreateThisExpression(ISourcePosition position);
        /// <summary>The expression looked up in the global scope (".x").</summary>
        IExpression CreateGlobalScopeExpression(ISourcePosition position, IExpression expression);
        IOperatorExpression CreateOperatorExpression(ISourcePosition position, Operator op, params IExpression[] operands);
        void SetType(IExpression expression, ICompiledType type);
    }
}
