namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;
	using PELTELOR.ElreVia.Core.Messages;

	/// <summary>
	/// Checks all repositories and deletes the corrupt library folders found.
	/// </summary>
	public interface IRepositoryConsistencyChecker
	{
		IEnumerable<IMessage3> CheckConsistencyOfAllRepositories();

		void DeleteCorruptedLibraries();
	}
}
