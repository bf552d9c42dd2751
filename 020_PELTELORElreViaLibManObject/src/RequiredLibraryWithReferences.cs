using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.LibManObject
{
    /// <summary>
    /// Carries information of a single <see cref="IRequiredLibrary"/> and all the reference
    /// LibMan objects that had been involved in requesting it.
    /// </summary>
    [TypeGuid("{22222222-fb6a-427c-bda3-ec96a6af0362}")]
    public class RequiredLibraryWithReferences : IRequiredLibraryWithReferences
    {
        /// <summary>
        /// Gets the required library pertaining to <see cref="RequiredLibrary"/>. The returned
        /// library object must not be modified.
        /// </summary>
        public IRequiredLibrary RequiredLibrary { get; set; }

        /// <summary>
        /// Gets the <see cref="Guid"/>s of all the LibMan objects that had been involved in
        /// requesting the required library pertaining to <see cref="RequiredLibrary"/>.
        /// </summary>
        public IEnumerable<Guid> References { get; set; }
    }
}
