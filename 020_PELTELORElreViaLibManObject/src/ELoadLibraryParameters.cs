namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	/// <summary>
	/// Options for loading a library into a library manager.
	/// </summary>
	[Flags]
	public enum ELoadLibraryParameters
	{
		None = 0,
		SystemLibrary = 1,
		LinkAllContent = 2,
		CalledFromRequiredLibraryProvider = 4
	}
}
