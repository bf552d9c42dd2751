namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;
	using PELTELOR.ElreVia.Core.Objects;

	/// <summary>
	/// A consumer whose required libraries depend on the objects.
	/// </summary>
	public interface IRequiredLibraryConsumerSupportsFiltering : IRequiredLibraryConsumer
	{
		IEnumerable<IRequiredLibraryWithReferences> GetRequiredLibraries(IEnumerable<IMetaObjectStub> objects);
	}
}
