/*
 * Holds a library reference as a stored display name, which Name and ToString return and which
 * ManagedLibrary and GetManagedLibrary resolve through the library manager, both ending in
 * GetReferencedLibrary.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using PELTELOR.ElreVia.Core.Components;

	/// <summary>
	/// A library manager item that references an installed library by display name
	/// ("Title, 1.0.0.0 (Company)"; the version "*" stands for the newest one).
	/// </summary>
	[TypeGuid("{5A0F4E7B-1D62-4C3A-9B8E-2F7D6C1A0E93}")]
	[StorageVersion("3.3.0.0")]
	public class ManagedLibManItem : LibManItem, IManagedLibManItem2
	{
		[DefaultSerialization("DisplayName")]
		[StorageVersion("3.3.0.0")]
		private string _stDisplayName;

		/// <summary>
		/// Leaves the display name null, so the referenced library resolves to null.
		/// </summary>
		public ManagedLibManItem()
		{
		}

		public ManagedLibManItem(string stDisplayName)
		{
			_stDisplayName = stDisplayName;
		}

		public override string Name => _stDisplayName;

		public IManagedLibrary ManagedLibrary => GetManagedLibrary(null);

		public IManagedLibrary GetManagedLibrary(ILibraryResolutionContext ctx)
		{
			return GetReferencedLibrary(ctx);
		}

		protected override IManagedLibrary GetReferencedLibrary(ILibraryResolutionContext ctx)
		{
			// A null or empty name returns null without asking the manager; a null context picks
			// the FindLibrary overload without one, and its out value is dropped.
			if (string.IsNullOrEmpty(_stDisplayName))
				return null;
			return ctx == null
				? APEnvironment.ManagedLibraryMgr.FindLibrary(_stDisplayName, out _)
				: APEnvironment.ManagedLibraryMgr.FindLibrary(ctx, _stDisplayName, out _);
		}

		public override string ToString()
		{
			return _stDisplayName;
		}
	}
}
