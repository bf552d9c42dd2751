// Stand-in for the IDE's device user and rights management (PELTELOR.ElreVia.Core.Online): the user
// groups of a device and its objects (a tree) with the permissions of each group.
namespace PELTELOR.ElreVia.Core.Online
{
    public interface IDeviceGroup
    {
        string Name { get; }
    }

    public interface IDeviceUserManagement
    {
        IDeviceGroup[] GroupList { get; }
    }

    public interface IDeviceRightsObject
    {
        string Name { get; }
        IDeviceRightsObject ParentObject { get; }
        IDeviceRightsObject[] ChildObjects { get; }
        /// <summary>False when the group has no rights entry on the object.</summary>
        bool GetPermissions(string stGroup, out DevicePermissions grantedPermissions, out DevicePermissions deniedPermissions);
        void SetPermissions(string stGroup, DevicePermissions grantedPermissions, DevicePermissions deniedPermissions);
    }

    public interface IDeviceRightsObject2 : IDeviceRightsObject
    {
        /// <summary>The permissions that the object knows at all.</summary>
        DevicePermissions AvailablePermissions { get; }
    }

    public interface IDeviceRightsManagement
    {
        IDeviceRightsObject[] TopLevelObjects { get; }
    }
}
