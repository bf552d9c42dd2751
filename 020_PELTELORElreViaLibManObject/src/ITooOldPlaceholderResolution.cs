namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	/// <summary>
	/// A placeholder that resolves to an older library than required.
	/// </summary>
	public interface ITooOldPlaceholderResolution
	{
		string PlaceholderName { get; }

		Version VersionInUse { get; }

		Version VersionRequired { get; }

		ILibManItem LibManItem { get; }

		/// <summary>
		/// Guid of the library manager object.
		/// </summary>
		Guid LibManObject { get; }
	}
}
