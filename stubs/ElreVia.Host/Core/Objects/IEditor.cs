// Stand-in for the IDE's editor of an object (PELTELOR.ElreVia.Core.Objects): the object an editor
// view edits.
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IEditor
    {
        int ProjectHandle { get; }
        Guid ObjectGuid { get; }
        IMetaObject GetObjectToRead();
        /// <summary>Stores what the editor changed in its object.</summary>
        void Save(bool bCommit);
    }
}
