namespace PELTELOR.ElreVia.LibManEditor
{
	using System.Linq;
	using PELTELOR.ElreVia.LibManObject;

	/// <summary>
	/// Finding the repository of a scope.
	/// </summary>
	public static class ManagedLibraryManagerExtensions
	{
		/// <summary>
		/// The first system repository, or the first repository of the user (not a system or virtual one); null if there is none.
		/// </summary>
		public static IManagedLibraryRepository GetRepository(this IManagedLibraryManager manager, EManagedLibraryScope scope)
		{
			return manager.GetAllRepositories().FirstOrDefault(r => scope == EManagedLibraryScope.System
				? r.IsSystemRepository
				: !r.IsSystemRepository && !(r is IVirtualManagedLibraryRepository));
		}
	}
}
