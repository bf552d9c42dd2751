// Stand-in for the IDE's storage problem events (PELTELOR.ElreVia.Core.Objects): an object that
// the target profile cannot store, or can store only with loss; handlers may ask for a profile
// upgrade or an undo.
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    public class UnserializableDataErrorEventArgs : ObjectEventArgs
    {
        public UnserializableDataErrorEventArgs(int nProjectHandle, Guid objectGuid, Type objectType)
            : base(nProjectHandle, objectGuid)
        {
            ObjectType = objectType;
        }

        public Type ObjectType { get; }
    }

    public class UnserializableDataErrorEventArgs2 : UnserializableDataErrorEventArgs
    {
        public UnserializableDataErrorEventArgs2(int nProjectHandle, Guid objectGuid, Type objectType)
            : base(nProjectHandle, objectGuid, objectType) { }

        public bool UpgradeProfile { get; set; }
        public bool UndoOperation { get; set; }
    }

    public class LossOfDataWarningEventArgs : ObjectEventArgs
    {
        public LossOfDataWarningEventArgs(int nProjectHandle, Guid objectGuid, Type objectType)
            : base(nProjectHandle, objectGuid)
        {
            ObjectType = objectType;
        }

        public Type ObjectType { get; }
    }

    public class LossOfDataWarningEventArgs2 : LossOfDataWarningEventArgs
    {
        public LossOfDataWarningEventArgs2(int nProjectHandle, Guid objectGuid, Type objectType)
            : base(nProjectHandle, objectGuid, objectType) { }

        public bool UpgradeProfile { get; set; }
        public bool UndoOperation { get; set; }
    }

    public delegate void UnserializableDataErrorEventHandler(object sender, UnserializableDataErrorEventArgs e);
    public delegate void LossOfDataWarningEventHandler(object sender, LossOfDataWarningEventArgs e);
}
