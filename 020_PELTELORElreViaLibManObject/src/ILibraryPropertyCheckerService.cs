namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;

	/// <summary>
	/// Checks the title and company of a library project.
	/// </summary>
	public interface ILibraryPropertyCheckerService
	{
		IEnumerable<ELibraryPropertyCheckResult> CheckCompany(string stCompany);

		IEnumerable<ELibraryPropertyCheckResult> CheckTitle(string stTitle);
	}
}
