// Stand-in for the IDE's language-model variable (PELTELOR.ElreVia.Core.LanguageModel): a declared
// variable of a signature or a variable list.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IVariable
    {
        string Name { get; }
        IType Type { get; }
        string OrgName { get; }
        IType OriginalType { get; }
        IExpression Initial { get; }
        string Comment { get; }
        ISourcePosition SourcePosition { get; }
        bool GetFlag(VarFlag flag);
        /// <summary>GetFlag; StaticVar | ConstVar asks for either of the two.</summary>
        bool HasFlag(VarFlag flags);
        bool HasAttribute(string stAttribute);
        string GetAttributeValue(string stAttribute);
        /// <summary>Where the variable lies, or null when the compiler placed it nowhere.</summary>
        IDataLocation DataLocation { get; }
    }
}
