/*
 * Adds an event for saving a compiled library, with its own argument type.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	public interface IManagedLibraryManager5 : IManagedLibraryManager4
	{
		event EventHandler<CompiledLibrarySavingEventArgs> SavingCompiledLibrary;
	}
}
