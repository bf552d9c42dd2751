/*
 * Library browser contract. Initialize sets insert and simple mode flags, a persistency key, and
 * filter and blacklist callbacks. Callers then read selected display names or displayed libraries
 * and repositories, set a full-text search, or cancel.
 */
using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.BrowserControl
{
	internal interface ILibraryBrowserControl
	{
		void Initialize(
			bool bInsertMode,
			bool bEnableSimpleMode,
			Guid persistencyKey,
			LibraryBrowserFilterCallback filterCallback,
			LibraryBrowserBlacklistCallback blacklistCallback);

		string[] SelectedDisplayNames { get; }

		void GetDisplayedLibraries(out IManagedLibrary[] libraries, out IManagedLibraryRepository[] repositories);

		void SetFulltextSearchString(string findWhat, string[] libraryFilter);

		void Cancel();
	}
}
