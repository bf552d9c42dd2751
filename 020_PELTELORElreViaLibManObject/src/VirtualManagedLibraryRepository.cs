/*
 * Holds virtual libraries in memory only. It starts empty, reports itself consistent, refuses
 * library files, and accepts VirtualManagedLibrary objects.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using PELTELOR.ElreVia.ProjectInfoObject;

	/// <summary>
	/// A repository of virtual libraries made from project sources; it keeps them in memory.
	/// </summary>
	public class VirtualManagedLibraryRepository : AbstractManagedLibraryRepository, IVirtualManagedLibraryRepository
	{
		public VirtualManagedLibraryRepository(string stName)
			: base(stName, null, false)
		{
		}

		protected override IEnumerable<ManagedLibrary> LoadLibraries()
		{
			return new ManagedLibrary[0];
		}

		internal override ConsistencyCheckResult CheckConsistency()
		{
			return new ConsistencyCheckResult(EConsistencyResult.Consistent);
		}

		internal override ManagedLibrary Install(string stPath, IProjectInfoObject projectInfo, string[] dependencies)
		{
			throw new NotSupportedException("Library files cannot be installed into the virtual repository " + Name + ".");
		}

		internal void Install(VirtualManagedLibrary library)
		{
			// A library with the same display name under DisplayNameComparer is replaced, so each
			// name appears at most once.
			ManagedLibrary existing = Libraries.FirstOrDefault(l => DisplayNameComparer.Singleton.Equals(l.DisplayName, library.DisplayName));
			if (existing != null)
				Libraries.Remove(existing);
			Libraries.Add(library);
		}

		internal override void Uninstall(ManagedLibrary library)
		{
			// Removes the library from memory only; there are no files to delete.
			Libraries.Remove(library);
		}
	}
}
