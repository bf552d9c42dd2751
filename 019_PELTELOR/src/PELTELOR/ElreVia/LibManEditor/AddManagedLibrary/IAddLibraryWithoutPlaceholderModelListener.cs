/*
 * Listener that takes visible and enabled state per EEditorPosition, plus a list of placeholder
 * names and a search text to show.
 */
using System.Collections.Generic;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary
{
    internal interface IAddLibraryWithoutPlaceholderModelListener
    {
        void SetVisible(EEditorPosition eEditorPosition, bool bVisible);

        void SetEnabled(EEditorPosition eEditorPosition, bool bEnable);

        void ShowPlaceholderNames(IEnumerable<string> placeholderNames);

        void ShowSearchText(string stSearchText);
    }
}
