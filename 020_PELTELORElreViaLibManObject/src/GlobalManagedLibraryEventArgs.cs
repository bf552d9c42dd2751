namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	/// <summary>
	/// Arguments of the installed and uninstalled events of the managed library manager.
	/// </summary>
	public class GlobalManagedLibraryEventArgs : EventArgs
	{
		public GlobalManagedLibraryEventArgs(IManagedLibraryRepository repository, IManagedLibrary library)
		{
			Repository = repository;
			Library = library;
		}

		public IManagedLibraryRepository Repository { get; }

		public IManagedLibrary Library { get; }
	}
}
