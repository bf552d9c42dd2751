namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// A library manager item that references an installed library by its display name.
	/// </summary>
	public interface IManagedLibManItem : ILibManItem
	{
		/// <summary>
		/// The installed library, or null if it is not installed.
		/// </summary>
		IManagedLibrary ManagedLibrary { get; }
	}
}
