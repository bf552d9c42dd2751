namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// The version part of a library display name: an exact version or "*" for the newest one.
	/// </summary>
	public interface ILibraryVersion
	{
		/// <summary>
		/// True if this version stands for the newest installed version ("*").
		/// </summary>
		bool IsNewest { get; }
	}
}
