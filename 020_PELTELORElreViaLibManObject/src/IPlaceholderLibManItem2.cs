namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	public interface IPlaceholderLibManItem2 : IPlaceholderLibManItem
	{
		/// <summary>
		/// Type guid of the resolver that resolves this placeholder.
		/// </summary>
		Guid ResolverGuid { get; }
	}
}
