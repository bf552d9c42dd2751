// Stand-in for the IDE's STRING and WSTRING types (PELTELOR.ElreVia.Core.LanguageModel).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IStringType : IType
    {
        /// <summary>The declared length in characters.</summary>
        int Length { get; }
    }

    public interface IWStringType : IType
    {
        /// <summary>The declared length in characters.</summary>
        int Length { get; }
    }
}
