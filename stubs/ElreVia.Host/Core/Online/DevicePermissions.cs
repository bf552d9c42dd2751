// Stand-in for the IDE's device rights (PELTELOR.ElreVia.Core.Online): the permissions a user group
// has on an object of the device (a permission is granted, denied or not set).
using System;

namespace PELTELOR.ElreVia.Core.Online
{
    [Flags]
    public enum DevicePermissions
    {
        None = 0,
        View = 1,
        Modify = 2,
        Execute = 4,
        AddRemoveChildren = 8
    }

    [Flags]
    public enum DeviceUserManagementFlags
    {
        None = 0,
        /// <summary>A group without any rights on an object has all of them.</summary>
        AllRightsIfNoRightsAvailable = 1
    }
}
