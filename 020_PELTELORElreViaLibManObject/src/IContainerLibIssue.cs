namespace PELTELOR.ElreVia.LibManObject
{
	using PELTELOR.ElreVia.Core.LanguageModel;

	/// <summary>
	/// A fault of a container library found on build.
	/// </summary>
	public interface IContainerLibIssue : IExternalPluginFoundIssue
	{
	}
}
