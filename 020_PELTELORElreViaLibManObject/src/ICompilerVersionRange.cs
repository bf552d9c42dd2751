namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	/// <summary>
	/// A range of compiler versions for which a library profile entry holds.
	/// </summary>
	public interface ICompilerVersionRange
	{
		/// <summary>
		/// The lowest compiler version of the range.
		/// </summary>
		Version FromVersion { get; }

		/// <summary>
		/// The highest compiler version of the range (the highest possible version if it is open).
		/// </summary>
		Version ToVersion { get; }
	}
}
