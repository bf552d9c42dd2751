namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	/// <summary>
	/// Resolves placeholders that neither the project nor the profile resolves.
	/// </summary>
	public interface ISecondLevelPlaceholderResolution
	{
		/// <summary>
		/// The display name the placeholder resolves to, or null.
		/// </summary>
		string ResolvePlaceholder(int nProjectHandle, Guid applicationGuid, string stPlaceholderName);
	}
}
