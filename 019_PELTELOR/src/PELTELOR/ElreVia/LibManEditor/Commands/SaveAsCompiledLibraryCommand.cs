/*
 * A File menu command that saves the primary project as a compiled library. CreateBatchArguments
 * asks for the target file in a save dialog whose filter lists the library manager's compiled
 * formats, with the default format first, and returns the single chosen path. ExecuteBatch then
 * requires exactly that one argument, saves through the library manager and shows a confirmation
 * message.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.Commands
{
    /// <summary>
    /// File / Save Project as Compiled Library: the primary project (a library project) is saved as
    /// compiled library into the file the argument names; the menu asks for the file in the formats
    /// of the library manager, the default one first.
    /// </summary>
    [TypeGuid("{6D2F8A14-3C57-4E90-B1A6-0E7C9D4B5F28}")]
    public class SaveAsCompiledLibraryCommand : IStandardCommand
    {
        /// <summary>
        /// This is the key under which the save dialog's state is restored before it opens and
        /// stored after it closes.
        /// </summary>
        private static readonly Guid GUID_FILEDIALOG = new Guid("{6D2F8A14-3C57-4E90-B1A6-0E7C9D4B5F29}");

        public Guid Category => FileCommandCategory.TypeGuid;

        public string Name => Strings.SaveAsCompiledLibraryCommandName;

        public string Description => Strings.SaveAsCompiledLibraryCommandDescription;

        public string ToolTipText => Name;

        public Icon SmallIcon => APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.LibManEditor.Resources.LibManEditorSmall.ico");

        public Icon LargeIcon => APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.LibManEditor.Resources.LibManEditorLarge.ico");

        public bool Enabled => APEnvironment.Engine.Projects.PrimaryProject != null;

        public string[] BatchCommand => new[] { "file", "savecompiledlibrary" };

        public string[] CreateBatchArguments()
        {
            IProject project = APEnvironment.Engine.Projects.PrimaryProject;
            if (project == null)
                return null;
            // The library manager also supplies the compiled formats and the default format.
            var creator = (ICompiledLibraryCreator)APEnvironment.ManagedLibraryMgr;
            ICompiledLibraryFormat[] formats = creator.GetCompiledLibraryFormats(project.Handle, out ICompiledLibraryFormat defaultFormat).ToArray();
            // The default format is moved to the front, and any other format with the same
            // extension is dropped: with extensions x and y and y as the default, the list becomes
            // [y, x], so the first filter entry is the default format.
            formats = new[] { defaultFormat }.Concat(formats.Where(f => f.FileExtension != defaultFormat.FileExtension)).ToArray();
            using (var dialog = new SaveFileDialog())
            {
                dialog.Filter = string.Join("|", formats.Select(f => f.LocalizedName + " (*." + f.FileExtension + ")|*." + f.FileExtension));
                // The suggested file name is the project file's name with the default extension; a
                // project at C:\p\Lib.project with default extension y gives Lib.y.
                dialog.FileName = Path.GetFileNameWithoutExtension(project.Path) + "." + defaultFormat.FileExtension;
                dialog.RestoreState(GUID_FILEDIALOG);
                string[] files = dialog.ShowFileDialog(APEnvironment.FrameForm);
                // The state is stored after the dialog closes, however it was closed.
                dialog.StoreState(GUID_FILEDIALOG);
                // Only exactly one chosen file is returned; anything else gives null.
                return files.Length == 1 ? files : null;
            }
        }

        public void AddedToUI()
        {
        }

        public void RemovedFromUI()
        {
        }

        public bool IsVisible(bool bContextMenu) => !bContextMenu;

        public void ExecuteBatch(string[] arguments)
        {
            // Exactly one argument, the target path, is required; a missing argument is reported
            // as a count of 0.
            if (arguments == null || arguments.Length < 1)
                throw new BatchTooFewArgumentsException(BatchCommand, arguments?.Length ?? 0, 1);
            if (arguments.Length > 1)
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 1);
            APEnvironment.ManagedLibraryMgr.SavePrimaryProjectAsCompiledLibrary(arguments[0]);
            // The confirmation is shown only if the save returns without throwing.
            APEnvironment.MessageService.Information(string.Format(Strings.CompiledLibrarySaved, arguments[0]));
        }
    }
}
