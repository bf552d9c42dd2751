namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	public interface ILibManItem2 : ILibManItem
	{
		/// <summary>
		/// Loads the referenced library and returns the exception instead of throwing it.
		/// </summary>
		Exception TryLoad();
	}
}
