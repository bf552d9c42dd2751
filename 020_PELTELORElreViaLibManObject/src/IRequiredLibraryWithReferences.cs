namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// A required library with the objects that require it.
	/// </summary>
	public interface IRequiredLibraryWithReferences
	{
		IRequiredLibrary RequiredLibrary { get; set; }

		IEnumerable<Guid> References { get; set; }
	}
}
