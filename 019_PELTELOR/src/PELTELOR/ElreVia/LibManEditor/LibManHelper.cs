using System;
using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// Finds the library manager that shows a library project.
    /// </summary>
    public static class LibManHelper
    {
        /// <summary>
        /// The library manager object of the primary project that references the library project,
        /// directly or (bRecursive) through other libraries. Guid.Empty when there is none; the
        /// library manager objects (part 020) are not in the build yet, so none is found.
        /// </summary>
        public static Guid FindLibMan(IProject libraryProject, bool bRecursive)
        {
            return Guid.Empty;
        }
    }
}
