// Stand-in for the IDE's object manager exceptions (PELTELOR.ElreVia.Core.Objects).
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    public class InvalidObjectGuidException : ArgumentException
    {
        public InvalidObjectGuidException(int nProjectHandle, Guid objectGuid)
            : base("There is no object " + objectGuid.ToString("B") + " in project " + nProjectHandle + ".")
        {
            ProjectHandle = nProjectHandle;
            ObjectGuid = objectGuid;
        }

        public int ProjectHandle { get; }
        public Guid ObjectGuid { get; }
    }

    public class ObjectSaveException : Exception
    {
        public ObjectSaveException(int nProjectHandle, Guid objectGuid, string stMessage, string stObjectName)
            : base("The object " + stObjectName + " could not be saved. " + stMessage)
        {
            ProjectHandle = nProjectHandle;
            ObjectGuid = objectGuid;
        }

        public int ProjectHandle { get; }
        public Guid ObjectGuid { get; }
    }

    public class InvalidProjectHandleException : ArgumentException
    {
        public InvalidProjectHandleException(int nProjectHandle)
            : base("There is no project " + nProjectHandle + ".")
        {
            ProjectHandle = nProjectHandle;
        }

        public int ProjectHandle { get; }
    }
}
