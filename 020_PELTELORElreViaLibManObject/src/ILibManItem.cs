namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// A library referenced by a library manager: a managed library or a placeholder.
	/// </summary>
	public interface ILibManItem
	{
		/// <summary>
		/// Unique id of the item inside its library manager.
		/// </summary>
		long Id { get; }

		/// <summary>
		/// Display name of the library ("Title, 1.0.0.0 (Company)") or, for a placeholder, its name.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Namespace under which the library's contents are reached.
		/// </summary>
		string Namespace { get; set; }

		/// <summary>
		/// Path of the loaded library file, or null if the library is not available.
		/// </summary>
		IFileReference FileReference { get; }

		/// <summary>
		/// Loads the referenced library; throws if that is not possible.
		/// </summary>
		void Load();

		/// <summary>
		/// The libraries the referenced library depends on.
		/// </summary>
		ILibManItem[] GetDependencies();

		/// <summary>
		/// The item is a system library, added by the system rather than by the user.
		/// </summary>
		bool SystemLibrary { get; }
	}
}
