namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;
	using PELTELOR.ElreVia.Core.LanguageModel;

	/// <summary>
	/// Checks a container library on build.
	/// </summary>
	public interface IContainerLibraryChecker
	{
		IEnumerable<IContainerLibIssue> CheckContainerLibrary(bool bCheckAllPoolObjects, ILMCompiledApplicationSet cas);
	}
}
