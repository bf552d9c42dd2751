namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// Asks whether an existing profile entry is to be overwritten by an imported one.
	/// </summary>
	public delegate bool LibraryProfileImportOverwriteHandler(ILibraryProfileEntry existingEntry, ILibraryProfileEntry newEntry);
}
