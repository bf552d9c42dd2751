// Stand-in for the IDE's user-defined type (a reference to a signature).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IUserdefType : ICompiledType
    {
        int SignatureId { get; }
    }
}
