// Stand-in for the IDE's IEC parser, version 2 (expressions).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IParser2 : IParser
    {
        /// <summary>The expression (or assignment) in the scanner's text.</summary>
        IExpression ParseExpression();
    }
}
