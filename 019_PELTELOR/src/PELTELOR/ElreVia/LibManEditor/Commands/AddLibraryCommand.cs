using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManEditor.AddManagedLibrary;
using PELTELOR.ElreVia.LibManEditor.LibManCtrl;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.Commands
{
    /// <summary>
    /// Adds libraries and placeholders to a library manager: the one at the dotted path the first
    /// argument names (when it is no argument tag), else the one in the editor in front, else the one
    /// of the active application of the primary project, else the one at the top of the project.
    /// The other arguments name what to add ("AddLibraryInfo" library namespace, "AddPlaceholderInfo"
    /// placeholder resolution namespace server; an empty namespace for the default); the menu asks
    /// for them in the add-library dialog.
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

        private static LibManControl Editor => APEnvironment.Engine.Frame?.EditorViewInFront as LibManControl;

        public bool Enabled => Editor != null || APEnvironment.Engine.Projects.PrimaryProject != null;

        public string[] BatchCommand => LibManController.BATCH_ADDLIBRARY;

        /// <summary>
        /// The choices of the add-library dialog for the library manager the command works on; null
        /// when it is cancelled.
        /// </summary>
        public string[] CreateBatchArguments()
        {
            LibManControl editor = Editor;
            int nProjectHandle = editor?.ProjectHandle ?? 0;
            Guid libManGuid = editor?.ObjectGuid ?? FindLibraryManager(null, out nProjectHandle);
            using (var dialog = new AddManagedLibraryDialog(nProjectHandle, libManGuid))
            {
                if (dialog.ShowDialog(APEnvironment.FrameForm) != DialogResult.OK)
                    return null;
                return dialog.AddResult.SelectMany(info => info.CreateBatchArguments()).ToArray();
            }
        }

        public void AddedToUI()
        {
        }

        public void RemovedFromUI()
        {
        }

        public bool IsVisible(bool bContextMenu) => true;

        public void ExecuteBatch(string[] arguments)
        {
            arguments = arguments ?? new string[0];
            string stPath = arguments.Length > 0 && AbstractAddInfo.ParseBatchArgumentsList(BatchCommand, arguments) == null ? arguments[0] : null;
            if (stPath != null)
                arguments = arguments.Skip(1).ToArray();
            if (arguments.Length == 0)
                return;
            LibManControl editor = stPath == null ? Editor : null;
            if (editor != null)
            {
                editor.LibManViewListener.AddNewLibraries(arguments, null);
                return;
            }
            Guid libManGuid = FindLibraryManager(stPath, out int nProjectHandle);
            using (var batchEditor = (LibManControl)new LibManEditorViewFactory().Create(nProjectHandle, libManGuid))
                batchEditor.LibManViewListener.AddNewLibraries(arguments, null);
        }

        /// <summary>
        /// The library manager of the primary project at the dotted path, or without one that of the
        /// active application, else the one at the top.
        /// </summary>
        private static Guid FindLibraryManager(string stPath, out int nProjectHandle)
        {
            IProject project = APEnvironment.Engine.Projects.PrimaryProject ?? throw new InvalidOperationException(Strings.NoLibraryManager);
            nProjectHandle = project.Handle;
            if (stPath == null)
            {
                Guid libManGuid = LibraryLoader.FindLibManObject(nProjectHandle, project.ActiveApplication);
                if (libManGuid == Guid.Empty)
                    libManGuid = LibraryLoader.FindLibManObject(nProjectHandle, Guid.Empty);
                return libManGuid != Guid.Empty ? libManGuid : throw new InvalidOperationException(Strings.NoLibraryManager);
            }
            Guid current = Guid.Empty;
            foreach (string stName in stPath.Split('.'))
            {
                int nHandle = nProjectHandle;
                Guid parent = current;
                current = APEnvironment.ObjectMgr.GetAllObjects(nHandle).FirstOrDefault(g =>
                {
                    IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(nHandle, g);
                    return mos.ParentObjectGuid == parent && string.Equals(mos.Name, stName, StringComparison.OrdinalIgnoreCase);
                });
                if (current == Guid.Empty)
                    break;
            }
            if (current == Guid.Empty || !typeof(ILibManObject).IsAssignableFrom(APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, current).ObjectType))
                throw new ArgumentException(string.Format(Strings.NoLibraryManagerAt, stPath));
            return current;
        }
    }
}
