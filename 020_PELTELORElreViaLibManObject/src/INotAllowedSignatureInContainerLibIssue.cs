namespace PELTELOR.ElreVia.LibManObject
{
	using PELTELOR.ElreVia.Core.LanguageModel;

	/// <summary>
	/// A container library declares a symbol outside of a namespace.
	/// </summary>
	public interface INotAllowedSignatureInContainerLibIssue : IContainerLibIssue
	{
		ISignature Signature { get; }
	}
}
