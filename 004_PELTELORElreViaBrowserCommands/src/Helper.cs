namespace PELTELOR.ElreVia.BrowserCommands
{
    using PELTELOR.ElreVia.ApplicationObject;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Core.Views;
    using System;
    using System.IO;

    internal static class Helper
    {
        /// <summary>
        /// The loaded library project of that library id (a project other than the primary one,
        /// named by its file or its handle), or null: the signature is then in the primary project.
        /// </summary>
        internal static IProject GetProjectByLibraryId(string stLibraryId)
        {
            if (string.IsNullOrEmpty(stLibraryId))
                return null;
            foreach (IProject project in APEnvironment.Engine.Projects.Projects)
            {
                if (!project.Primary && (string.Equals(Path.GetFileNameWithoutExtension(project.Path), stLibraryId, StringComparison.OrdinalIgnoreCase)
                    || project.Handle.ToString(System.Globalization.CultureInfo.InvariantCulture) == stLibraryId))
                    return project;
            }
            return null;
        }

        /// <summary>
        /// The active view if it is an editor, else the editor in front.
        /// </summary>
        internal static IEditorView GetActiveEditorView()
        {
            IFrame frame = APEnvironment.Engine.Frame;
            if (frame == null)
                return null;
            return frame.ActiveView as IEditorView ?? frame.EditorViewInFront;
        }

        /// <summary>
        /// The application above the object, or Guid.Empty.
        /// </summary>
        internal static Guid FindApplicationForObject(int nProjectHandle, Guid objectGuid)
        {
            Guid guid = objectGuid;
            while (guid != Guid.Empty && APEnvironment.ObjectMgr.ExistsObject(nProjectHandle, guid))
            {
                IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, guid);
                if (typeof(IApplicationObject).IsAssignableFrom(mos.ObjectType))
                    return mos.ObjectGuid;
                guid = mos.ParentObjectGuid;
            }
            return Guid.Empty;
        }
    }
}
