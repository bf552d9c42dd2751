// Stand-in for the IDE's editor manager (PELTELOR.ElreVia.Core): the host program keeps no unsaved
// editor state apart from the objects, so saving all editors has nothing to do.
using System;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Core
{
    public interface IEditorManager
    {
        void SaveAllEditors(bool bCommit);
        /// <summary>The editors open on the object; none in the stand-in.</summary>
        Objects.IEditor[] GetEditors(int nProjectHandle, Guid objectGuid);
    }

    public class EditorManager : IEditorManager
    {
        public void SaveAllEditors(bool bCommit)
        {
        }

        public Objects.IEditor[] GetEditors(int nProjectHandle, Guid objectGuid) => new Objects.IEditor[0];
    }
}
