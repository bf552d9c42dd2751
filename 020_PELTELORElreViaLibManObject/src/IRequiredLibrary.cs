namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// A library that objects of a consumer plug-in require; made by <see cref="RequiredLibrary"/> classes only.
	/// </summary>
	public interface IRequiredLibrary
	{
		/// <summary>
		/// True if all contents of the library are to be linked.
		/// </summary>
		bool LinkAll { get; set; }

		/// <summary>
		/// True if the library stays even when no object requires it any more.
		/// </summary>
		bool Pinned { get; set; }
	}
}
