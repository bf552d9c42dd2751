/*
 * A Tools menu command that opens the library repository dialog modally over the main frame. It is
 * always enabled, hidden in context menus, and takes no batch arguments.
 */
using System;
using System.Drawing;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.LibManEditor.Commands
{
    /// <summary>
    /// Tools / Library Repository: the dialog of the library repositories.
    /// </summary>
    [TypeGuid("{9B3D2E71-5C48-4A6F-8E13-7D0A6C4B2F95}")]
    public class LibraryRepositoryCommand : IStandardCommand
    {
        public Guid Category => ToolsCommandCategory.TypeGuid;

        public string Name => Strings.LibraryRepositoryCommandName;

        public string Description => Strings.LibraryRepositoryCommandDescription;

        public string ToolTipText => Name;

        public Icon SmallIcon => APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.LibManEditor.Resources.LibManEditorSmall.ico");

        public Icon LargeIcon => APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.LibManEditor.Resources.LibManEditorLarge.ico");

        public bool Enabled => true;

        public string[] BatchCommand => new[] { "librarymanager", "repository" };

        /// <summary>
        /// The argument list is empty, so running the command from the menu asks the user for
        /// nothing before ExecuteBatch.
        /// </summary>
        public string[] CreateBatchArguments() => new string[0];

        public void AddedToUI()
        {
        }

        public void RemovedFromUI()
        {
        }

        public bool IsVisible(bool bContextMenu) => !bContextMenu;

        public void ExecuteBatch(string[] arguments)
        {
            // Any argument at all is rejected.
            if (arguments != null && arguments.Length > 0)
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);
            // With no frame there is no interactive user interface to host the dialog, so a batch
            // run fails here.
            if (APEnvironment.Engine.Frame == null)
                throw new BatchInteractiveException(BatchCommand);
            // The using block disposes the dialog once it closes.
            using (var dialog = new LibraryRepositoryDialog())
                dialog.ShowDialog(APEnvironment.FrameForm);
        }
    }
}
