namespace PELTELOR.ElreVia.LibManObject
{
	using PELTELOR.ElreVia.Core.LanguageModel;

	/// <summary>
	/// A library of the project has a namespace that clashes with a given one.
	/// </summary>
	public interface INamespaceConflictIssue : IExternalPluginFoundIssue
	{
		string Namespace { get; }

		string Library { get; }
	}
}
