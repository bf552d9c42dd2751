// Stand-in for the IDE's IEC parser (PELTELOR.ElreVia.Core.LanguageModel) working on a scanner.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IParser
    {
        /// <summary>A variable, component access or index access at the scanner's position, or null.</summary>
        IExpression ParseOperand();
        /// <summary>The statements from the scanner's position to the end of its text.</summary>
        ISequenceStatement ParseStatement();
    }
}
