using System;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary.BrowserControl
{
    /// <summary>
    /// A library selected in the library browser, with the object inside it the full-text search
    /// found (Guid.Empty for the library itself).
    /// </summary>
    public class SelectionInfo
    {
        public SelectionInfo(string libraryDisplayName, Guid objectGuid)
        {
            LibraryDisplayName = libraryDisplayName;
            ObjectGuid = objectGuid;
        }

        public string LibraryDisplayName { get; }

        public Guid ObjectGuid { get; }
    }
}
