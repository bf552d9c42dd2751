namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	public delegate void ManagedLibraryEventHandler(object sender, ManagedLibraryEventArgs e);

	/// <summary>
	/// Arguments of the installed and uninstalled events of a single repository.
	/// </summary>
	public class ManagedLibraryEventArgs : EventArgs
	{
	}
}
