// Stand-in for the IDE's constant value of an expression.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILiteralValue
    {
        bool GetInt(out long lValue);
        KindOfLiteral KindOf { get; }
        long SignedLong { get; }
        ulong UnsignedLong { get; }
    }
}
