// Stand-in for the IDE's compiler interface (PELTELOR.ElreVia.Core.LanguageModel): a symbol of a container library outside of a namespace, reported to the build;
// declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface INotAllowedSignatureInContainerLibIssue : IContainerLibIssue
    {
        ISignature Signature { get; }
    }
}
