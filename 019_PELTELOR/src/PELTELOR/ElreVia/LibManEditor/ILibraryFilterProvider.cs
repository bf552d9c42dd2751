using System;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// A component that hides libraries in the add-library dialog.
    /// </summary>
    public interface ILibraryFilterProvider
    {
        /// <summary>
        /// False hides the library for the object (the library manager) it is added to.
        /// </summary>
        bool DisplayLibrary(int nProjectHandle, Guid objectGuid, string stDisplayName, bool bExpertMode);
    }
}
