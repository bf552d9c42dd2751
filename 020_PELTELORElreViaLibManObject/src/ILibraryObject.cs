namespace PELTELOR.ElreVia.LibManObject
{
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.Objects;

	/// <summary>
	/// A stored reference to a library project in the format of former versions.
	/// </summary>
	public interface ILibraryObject : IObject
	{
		int LibraryHandle { get; set; }

		string LibraryPath { get; set; }

		string LibraryNamespace { get; set; }

		ILibraryObject[] DependentLibraries { get; }

		IProjectConverter ProjectConverter { get; set; }

		bool LoadLibrary();
	}
}
