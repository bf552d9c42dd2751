// Stand-in for the vendor text editor's token (PELTELOR.ElreVia.Controls.Controls): one token of a
// line, with its kind (Id) and column (Offset).
namespace PELTELOR.ElreVia.Controls.Controls
{
    public class Token
    {
        public Token(int nId, int nOffset, int nLength, int nLine, int nIndex)
        {
            Id = nId;
            Offset = nOffset;
            Length = nLength;
            Line = nLine;
            Index = nIndex;
        }

        public int Id { get; }
        public int Offset { get; }
        public int Length { get; }
        internal int Line { get; }
        internal int Index { get; }
    }
}
