namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	/// <summary>
	/// Resolution of a placeholder in the library profile.
	/// </summary>
	public interface ILibraryProfileEntry
	{
		string PlaceholderName { get; }

		/// <summary>
		/// The lowest compiler version for which the entry holds.
		/// </summary>
		Version CompilerVersion { get; }

		/// <summary>
		/// Display name of the library the placeholder resolves to.
		/// </summary>
		string Resolution { get; }

		string GroupName { get; }
	}
}
