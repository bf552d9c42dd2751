/*
 * Gives the library manager its library UI services through one shared instance. Exporting copies
 * the installed library file to a path the user picks in a save dialog. Converting with
 * installation is refused for every input.
 */
using System;
using System.IO;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor
{
    internal class LibraryUIServices : ILibraryUIServices
    {
        /// <summary>
        /// The constructor is private, so this field is the only instance.
        /// </summary>
        internal static readonly LibraryUIServices Singleton = new LibraryUIServices();

        private LibraryUIServices()
        {
        }

        /// <summary>
        /// The converter is a project converter factory registered under the guid; the converted
        /// project file is installed. Without one the library cannot be converted.
        /// </summary>
        IManagedLibrary ILibraryUIServices.ConvertAndInstallLibrary(IWin32Window owner, IManagedLibraryRepository repository, string stPath, Guid converterFactoryGuid)
        {
            // Every call throws, whatever converter guid is passed; the message carries just the
            // file name of stPath, not its folder.
            throw new InvalidOperationException(string.Format(Strings.NoLibraryConverter, Path.GetFileName(stPath)));
        }

        public void ExportLibrary(IWin32Window owner, IManagedLibrary library)
        {
            string stSource = APEnvironment.ManagedLibraryMgr.GetFilePath(library);
            using (var dialog = new SaveFileDialog())
            {
                dialog.FileName = Path.GetFileName(stSource);
                dialog.Filter = Strings.LibraryFileFilter;
                // Only when exactly one path comes back is anything copied; any other count leaves
                // the file system untouched.
                string[] files = dialog.ShowFileDialog(owner);
                // Overwrite is on, so an existing file at the chosen path is replaced.
                if (files.Length == 1)
                    File.Copy(stSource, files[0], true);
            }
        }
    }
}
