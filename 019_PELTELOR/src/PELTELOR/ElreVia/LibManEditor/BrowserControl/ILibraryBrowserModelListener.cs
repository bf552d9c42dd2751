/*
 * Listener that shows grouping, expert mode, a company list with the index to select, and a table
 * model; it also runs selection-changing actions, with the wait cursor shown by default.
 */
using System.Collections.Generic;

namespace PELTELOR.ElreVia.LibManEditor.BrowserControl
{
	internal interface ILibraryBrowserModelListener
	{
		void SetVisible(EEditorPosition eEditorPosition, bool bVisible);

		void ShowGroupByCategory(bool bGroupByCategory);

		void ShowExpertMode(bool bExpertMode);

		void ShowCompanies(IEnumerable<string> companies, int iIndexToSelect);

		void ShowTableModel(LibraryBrowserModel model);

		void UpdateLibrarySelection(GenericLibrarySelectionModifyingAction action, bool bShowWaitCursor = true);
	}
}
