using System;
using System.Drawing;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.LibManEditor.LibManCtrl;

namespace PELTELOR.ElreVia.LibManEditor.Commands
{
    /// <summary>
    /// Adds libraries to the library manager in the editor in front: without arguments through the
    /// add-library dialog, else the libraries and placeholders the arguments name
    /// ("AddLibraryInfo" library namespace, "AddPlaceholderInfo" placeholder resolution namespace
    /// server; an empty namespace for the default).
    /// </summary>
    [TypeGuid("{C7E04A19-2B6D-4F31-95A8-6E3D1B7C0A42}")]
    public class AddLibraryCommand : IStandardCommand
    {
        private static readonly Guid GUID_LIBRARYMANAGERCATEGORY = new Guid("{0D5E8B27-4F19-4C6A-B372-8A1E9C60D4F3}");

        public Guid Category => GUID_LIBRARYMANAGERCATEGORY;

        public string Name => Strings.AddLibraryCommandName;

        public string Description => Strings.AddLibraryCommandDescription;

        public string ToolTipText => Name;

        public Icon SmallIcon => APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.LibManEditor.Resources.LibManEditorSmall.ico");

        public Icon LargeIcon => SmallIcon;

        private static LibManControl Editor => APEnvironment.Engine.Frame.EditorViewInFront as LibManControl;

        public bool Enabled => Editor != null;

        public string[] BatchCommand => LibManController.BATCH_ADDLIBRARY;

        public string[] CreateBatchArguments() => new string[0];

        public void AddedToUI()
        {
        }

        public void RemovedFromUI()
        {
        }

        public bool IsVisible(bool bContextMenu) => true;

        public void ExecuteBatch(string[] arguments)
        {
            LibManControl editor = Editor ?? throw new InvalidOperationException(Strings.NoLibraryManagerEditor);
            if (arguments == null || arguments.Length == 0)
                editor.LibManViewListener.Add();
            else
                editor.LibManViewListener.AddNewLibraries(arguments, null);
        }
    }
}
