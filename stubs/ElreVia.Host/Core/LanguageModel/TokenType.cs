// Stand-in for the IDE's token types of the IEC scanner (PELTELOR.ElreVia.Core.LanguageModel).
// Members written several ways in the parts are aliases of each other.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public enum TokenType
    {
        EOF,
        Identifier,
        Keyword,
        IntegerLiteral,
        RealLiteral,
        TimeLiteral,
        LTimeLiteral,
        StringLiteral,
        Operator,
        Dot,
        Comma,
        Colon,
        Semicolon,
        LeftParenthesis,
        RightParenthesis,
        LeftBracket,
        RightBracket,
        Pragma,
        Comment,
        Whitespace,
        Error,
        EOT = EOF,
        Eof = EOF
    }
}
