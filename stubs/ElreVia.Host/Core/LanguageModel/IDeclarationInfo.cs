// Stand-in for the IDE's description of an identifier that has no declaration yet.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IDeclarationInfo
    {
        string Name { get; }
        long Position { get; }
        string ProposedType { get; }
    }
}
