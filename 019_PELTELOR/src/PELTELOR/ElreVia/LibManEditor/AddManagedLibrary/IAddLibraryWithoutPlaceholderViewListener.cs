/*
 * Declares the calls for this add-library flow. Initialize takes a project handle, an object GUID
 * and two ILibraryBrowserControl instances. Then come change notifications for placeholder name,
 * search text, active selection and browser selection. ApplyChanges reports success and hands back
 * the selected libraries as strings; DiscardChanges is the alternative.
 */
using System;

using PELTELOR.ElreVia.LibManEditor.BrowserControl;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary
{
    internal interface IAddLibraryWithoutPlaceholderViewListener
    {
        void Initialize(int nProjectHandle, Guid objectGuid, ILibraryBrowserControl libraryBrowser, ILibraryBrowserControl defaultLibraryBrowser);

        void DeterminePlaceholders();

        void PlaceholderNameChanged(string stPlaceholderName);

        void SearchTextChanged(string stSearchText);

        void ActiveLibrarySelectionChanged(EEditorPosition eCurrActiveLibrarySelection);

        void LibraryBrowserSelectionChanged();

        void OpenLibraryRepositoryDialog();

        void ShowDetails();

        bool ApplyChanges(out string[] selectedLibraries);

        void DiscardChanges();
    }
}
