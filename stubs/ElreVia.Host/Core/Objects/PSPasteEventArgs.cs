// Stand-in for the IDE's events of a paste into the project structure: an object added (or not,
// with its exception), names taken under the target (set an overwrite flag per conflict, or
// Cancel), objects skipped.
using System;
using System.ComponentModel;

namespace PELTELOR.ElreVia.Core.Objects
{
    public class PSPasteEventArgs : EventArgs
    {
        public PSPasteEventArgs(string stName, IPSNode parentNode, Guid objectGuid, IObject obj, IObjectProperty[] properties, Exception exception)
        {
            Name = stName;
            ParentNode = parentNode;
            ObjectGuid = objectGuid;
            Object = obj;
            Properties = properties;
            Exception = exception;
        }

        public string Name { get; }
        public IPSNode ParentNode { get; }
        public Guid ObjectGuid { get; }
        public IObject Object { get; }
        public IObjectProperty[] Properties { get; }
        public Exception Exception { get; }
    }

    public class PSPasteConflict
    {
        public PSPasteConflict(string stName, IPSNode existingNode, IPSNode newParentNode, Guid newObjectGuid, IObject newObject, IObjectProperty[] newProperties, object internalData)
        {
            Name = stName;
            ExistingNode = existingNode;
            NewParentNode = newParentNode;
            NewObjectGuid = newObjectGuid;
            NewObject = newObject;
            NewProperties = newProperties;
            InternalData = internalData;
        }

        public string Name { get; }
        public IPSNode ExistingNode { get; }
        public IPSNode NewParentNode { get; }
        public Guid NewObjectGuid { get; }
        public IObject NewObject { get; }
        public IObjectProperty[] NewProperties { get; }
        public object InternalData { get; }
    }

    public class PSPasteConflictEventArgs : CancelEventArgs
    {
        private readonly bool[] _overwrite;

        public PSPasteConflictEventArgs(PSPasteConflict[] conflicts)
        {
            Conflicts = conflicts;
            _overwrite = new bool[conflicts.Length];
        }

        public PSPasteConflict[] Conflicts { get; }
        public void SetOverwriteFlag(int nIndex, bool bOverwrite) => _overwrite[nIndex] = bOverwrite;
        public bool GetOverwriteFlag(int nIndex) => _overwrite[nIndex];
    }

    public class PSPasteSkipEventArgs : EventArgs
    {
        public PSPasteSkipEventArgs(string[] objectNames) { ObjectNames = objectNames; }
        public string[] ObjectNames { get; }
    }
}
