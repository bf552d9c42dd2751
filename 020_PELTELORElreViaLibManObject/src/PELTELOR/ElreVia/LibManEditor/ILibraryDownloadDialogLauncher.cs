namespace PELTELOR.ElreVia.LibManEditor
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Shows the dialog for downloading missing libraries.
	/// </summary>
	public interface ILibraryDownloadDialogLauncher
	{
		void ShowDialog(IEnumerable<ILibraryDownloadItem> unavailableLibraries, int nProjectHandle, Guid libManObjectGuid);
	}
}
