// Stand-in for the IDE's kind of a constant value (PELTELOR.ElreVia.Core.LanguageModel).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public enum KindOfLiteral
    {
        Bool,
        Signed,
        Unsigned,
        Real,
        String,
        Other
    }
}
