using System;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// Finds the library manager that shows a library project.
    /// </summary>
    public static class LibManHelper
    {
        /// <summary>
        /// The library manager object of the primary project that references the library project,
        /// directly or (bRecursive) through other libraries. Guid.Empty when there is none.
        /// </summary>
        public static Guid FindLibMan(IProject libraryProject, bool bRecursive)
        {
            IProject primary = APEnvironment.Engine.Projects.PrimaryProject;
            if (libraryProject == null || primary == null)
                return Guid.Empty;
            string stDisplayName = libraryProject.Id;
            if (string.IsNullOrEmpty(stDisplayName))
                return Guid.Empty;
            IObjectManager om = APEnvironment.ObjectMgr;
            foreach (Guid objectGuid in om.GetAllObjects(primary.Handle))
            {
                IMetaObjectStub mos = om.GetMetaObjectStub(primary.Handle, objectGuid);
                if (mos == null || !typeof(ILibManObject).IsAssignableFrom(mos.ObjectType))
                    continue;
                var lmo = (ILibManObject)om.GetObjectToRead(primary.Handle, objectGuid).Object;
                if (lmo.GetAllLibraries(bRecursive).Any(item => IsLibrary(item, stDisplayName)))
                    return objectGuid;
            }
            return Guid.Empty;
        }

        private static bool IsLibrary(ILibManItem item, string stDisplayName)
        {
            IManagedLibrary library = Common.GetReferencedLibrary(item, out _);
            return string.Equals(library?.DisplayName ?? item.Name, stDisplayName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
