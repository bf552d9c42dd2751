// Stand-in for the IDE's language-model builder, version 11 (expression parsing).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILanguageModelBuilder11 : ILanguageModelBuilder9
    {
        IExpression ParseExpression(string stExpression);
        ISourcePosition CreateSourcePosition(int nProjectHandle, System.Guid objectGuid, long nPosition, short nPositionOffset, short nLength);
    }
}
