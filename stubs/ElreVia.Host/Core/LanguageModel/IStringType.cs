// Stand-in for the IDE's STRING and WSTRING types (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IStringType : IType
    {
    }

    public interface IWStringType : IType
    {
    }
}
