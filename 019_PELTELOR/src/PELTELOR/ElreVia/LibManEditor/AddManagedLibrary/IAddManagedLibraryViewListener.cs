/*
 * Listener initialized with a project handle, an object GUID and an
 * IAddManagedLibraryBrowserControl; ApplyChanges returns success and the result as AbstractAddInfo
 * items.
 */
using System;
using System.Collections.Generic;

using PELTELOR.ElreVia.LibManEditor.AddManagedLibrary.BrowserControl;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary
{
    internal interface IAddManagedLibraryViewListener
    {
        void Initialize(int projectHandle, Guid objectGuid, IAddManagedLibraryBrowserControl libraryBrowser);

        void LibraryBrowserSelectionChanged();

        bool ApplyChanges(out IEnumerable<AbstractAddInfo> addResult);

        void DiscardChanges();
    }
}
