// Stand-in for the IDE's additional FB_init parameter of a function block instance.
namespace PELTELOR.ElreVia.LanguageModelUtilities
{
    public interface IAdditionalFBInitParameter
    {
        string Name { get; }
        string Value { get; }
    }
}
