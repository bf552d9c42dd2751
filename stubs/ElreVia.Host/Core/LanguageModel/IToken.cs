// Stand-in for the IDE's token of the IEC scanner (PELTELOR.ElreVia.Core.LanguageModel).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IToken
    {
        TokenType Type { get; }
        /// <summary>Offset of the token in the scanned text.</summary>
        int Offset { get; }
        int Length { get; }
        /// <summary>The source position of the token (the stand-in: its offset).</summary>
        long Position { get; }
        /// <summary>Offset of the token in the scanned text (as Offset).</summary>
        int PositionOffset { get; }
    }
}
