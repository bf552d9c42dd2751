namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// A library manager item that references a library through a placeholder.
	/// </summary>
	public interface IPlaceholderLibManItem : ILibManItem
	{
		string PlaceholderName { get; }

		/// <summary>
		/// Display name of the library used when nothing else resolves the placeholder.
		/// </summary>
		string DefaultResolution { get; }

		/// <summary>
		/// The installed library the placeholder resolves to, or null.
		/// </summary>
		IManagedLibrary EffectiveResolution { get; }
	}
}
