// Stand-in for the IDE's file dialog helper (PELTELOR.ElreVia.Controls.Common): a dialog opens in
// the folder where the dialog of the same key last chose a file (kept for the run).
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Common
{
    public static class FileDialogHelper
    {
        private static readonly Dictionary<Guid, string> s_folders = new Dictionary<Guid, string>();

        public static void RestoreState(this FileDialog dialog, Guid key)
        {
            lock (s_folders)
            {
                if (s_folders.TryGetValue(key, out string stFolder))
                    dialog.InitialDirectory = stFolder;
            }
        }

        /// <summary>The files a file dialog "chooses" in batch (a run or a test sets it); else none.</summary>
        public static Func<FileDialog, string[]> BatchFileNames { get; set; }

        /// <summary>Shows the dialog; the chosen files, or none when cancelled. Without the main
        /// window (batch) no dialog is shown: BatchFileNames answers.</summary>
        public static string[] ShowFileDialog(this FileDialog dialog, IWin32Window owner)
        {
            if (!Core.MessageService.Interactive)
                return BatchFileNames?.Invoke(dialog) ?? new string[0];
            return dialog.ShowDialog(owner) == DialogResult.OK ? dialog.FileNames : new string[0];
        }

        public static void StoreState(this FileDialog dialog, Guid key)
        {
            if (string.IsNullOrEmpty(dialog.FileName))
                return;
            lock (s_folders)
                s_folders[key] = Path.GetDirectoryName(dialog.FileName);
        }
    }
}
