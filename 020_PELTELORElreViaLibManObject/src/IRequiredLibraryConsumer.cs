namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// A plug-in whose objects require libraries in the library manager of their application.
	/// </summary>
	public interface IRequiredLibraryConsumer
	{
		/// <summary>
		/// Name of the consumer, for messages.
		/// </summary>
		string Consumer { get; }

		/// <summary>
		/// Type of the objects that require the libraries.
		/// </summary>
		Type ManagedObjectType { get; }

		IEnumerable<IRequiredLibrary> RequiredLibraries { get; }
	}
}
