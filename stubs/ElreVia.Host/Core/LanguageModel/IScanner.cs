// Stand-in for the IDE's IEC scanner (PELTELOR.ElreVia.Core.LanguageModel); the host's
// LanguageModelManager creates it.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IScanner
    {
        /// <summary>When set, blanks and line ends come as Whitespace tokens.</summary>
        bool IncludeWhitespaces { get; set; }
        void Initialize(string stText);
        TokenType GetNext(out IToken token);
        /// <summary>Reads the next token; its length when it has the type (and, bMoveOn false, goes back), else 0.</summary>
        int Match(TokenType type, bool bMoveOn, out IToken token);
        string GetIdentifier(IToken token);
        string GetTokenText(IToken token);
        void GetInteger(IToken token, out ulong ulValue, out bool bNegated, out Operator typeOperator, out bool bError);
        /// <summary>The value of a TIME literal in ms.</summary>
        void GetDuration(IToken token, out uint uiDuration, out bool bError);
        /// <summary>The value of an LTIME literal in ns.</summary>
        void GetLDuration(IToken token, out ulong ulDuration, out bool bError);
        /// <summary>Accepts identifiers with several underscores in a row (the stand-in always does).</summary>
        bool AllowMultipleUnderlines { get; set; }
        /// <summary>The text of a pragma token without its braces.</summary>
        string GetPragma(IToken token);
        /// <summary>Goes back to the token, which GetNext then returns again.</summary>
        void SetPosition(IToken token);
        /// <summary>The type operator an identifier token names (BOOL, SAFEBOOL, ...), or Operator.None.</summary>
        Operator GetOperator(IToken token);
    }
}
