namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// A library of a container library does not publish its symbols.
	/// </summary>
	public interface IMissingPublishSymbolsInContainerIssue : IContainerLibIssue
	{
		string Library { get; }
	}
}
