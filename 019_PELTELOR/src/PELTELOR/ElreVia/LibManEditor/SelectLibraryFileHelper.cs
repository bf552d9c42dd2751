using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Common;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// The file dialog that chooses library files to install.
    /// </summary>
    internal static class SelectLibraryFileHelper
    {
        private static readonly Guid GUID_FILEDIALOGSTATE = new Guid("{2E6C0B95-81D4-4F7A-B3E2-9C5A17D40F68}");

        /// <summary>
        /// The files chosen (none when cancelled). No library converters are installed in this
        /// build, so the converter is always Guid.Empty (install as it is).
        /// </summary>
        internal static string[] SelectLibrariesToInstall(IWin32Window owner, out Guid converterFactoryGuid)
        {
            converterFactoryGuid = Guid.Empty;
            using (var dialog = new OpenFileDialog())
            {
                dialog.Multiselect = true;
                dialog.Filter = Strings.LibraryFileFilter;
                dialog.RestoreState(GUID_FILEDIALOGSTATE);
                string[] files = dialog.ShowFileDialog(owner);
                if (files.Length > 0)
                    dialog.StoreState(GUID_FILEDIALOGSTATE);
                return files;
            }
        }
    }
}
