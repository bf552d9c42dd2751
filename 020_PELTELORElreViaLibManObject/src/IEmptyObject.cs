namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using PELTELOR.ElreVia.Core.Objects;

	/// <summary>
	/// An object of a compiled library whose contents are not stored.
	/// </summary>
	public interface IEmptyObject : IObject
	{
		Guid OriginalObjectTypeGuid { get; }

		Guid[] OriginalEmbeddedObjectTypeGuids { get; }
	}
}
