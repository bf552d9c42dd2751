using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// Library actions with user interface that other dialogs use.
    /// </summary>
    internal interface ILibraryUIServices
    {
        /// <summary>
        /// Converts a library of an older format with the converter and installs the result.
        /// </summary>
        IManagedLibrary ConvertAndInstallLibrary(IWin32Window owner, IManagedLibraryRepository repository, string stPath, Guid converterFactoryGuid);

        /// <summary>
        /// Writes the library file to a place the user chooses.
        /// </summary>
        void ExportLibrary(IWin32Window owner, IManagedLibrary library);
    }
}
