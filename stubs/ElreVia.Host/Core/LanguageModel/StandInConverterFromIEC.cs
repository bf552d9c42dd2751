// Stand-in compiler: reads TIME and LTIME literals (T#1s500ms, LTIME#20us; µs is taken as us).
using System;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal class StandInConverterFromIEC : IConverterFromIEC
    {
        public long GetDuration(string stLiteral)
        {
            var scanner = new StandInScanner((stLiteral ?? string.Empty).Trim().Replace("µs", "us"));
            if (scanner.GetNext(out IToken token) == TokenType.EOF || (token.Type != TokenType.TimeLiteral && token.Type != TokenType.LTimeLiteral))
                throw new FormatException("'" + stLiteral + "' is no TIME literal.");
            scanner.GetLDuration(token, out ulong ulDuration, out bool bError);
            if (bError || ulDuration > long.MaxValue)
                throw new FormatException("'" + stLiteral + "' is no valid duration.");
            return (long)ulDuration;
        }
    }
}
