using System;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary.BrowserControl
{
    /// <summary>
    /// A row of the add-library browser: a library (title and version, company), a category (its
    /// name) or an object found in a library (its name, the library).
    /// </summary>
    internal class LibraryBrowserTreeTableNode : AbstractLibraryBrowserTreeTableNode
    {
        private readonly IManagedLibrary _library;
        private readonly string _stText;
        private readonly Guid _objectGuid;

        internal LibraryBrowserTreeTableNode(IManagedLibrary library)
        {
            _library = library;
            _stText = library.Title + ", " + library.Version;
        }

        internal LibraryBrowserTreeTableNode(string stCategory)
        {
            _stText = stCategory;
        }

        internal LibraryBrowserTreeTableNode(IManagedLibrary library, string stObjectName, Guid objectGuid)
        {
            _library = library;
            _stText = stObjectName;
            _objectGuid = objectGuid;
        }

        internal IManagedLibrary Library => _library;

        public override string LibraryDisplayName => _library?.DisplayName;

        public override Guid ObjectGuid => _objectGuid;

        public override object GetValue(int nColumnIndex)
        {
            if (nColumnIndex == 0)
                return _stText;
            if (_library == null)
                return string.Empty;
            return _objectGuid == Guid.Empty ? _library.Company : _library.DisplayName;
        }
    }
}
