// Stand-in for a device's user and rights database (PELTELOR.ElreVia.Core.Online), held in memory:
// the device's groups, and its objects with each group's granted and denied permissions.
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.Core.Online
{
    public class DeviceGroup : IDeviceGroup
    {
        public DeviceGroup(string stName) { Name = stName; }
        public string Name { get; }
    }

    public class DeviceUserManagement : IDeviceUserManagement
    {
        public List<IDeviceGroup> Groups { get; } = new List<IDeviceGroup>();
        public IDeviceGroup[] GroupList => Groups.ToArray();
    }

    public class DeviceRightsManagement : IDeviceRightsManagement
    {
        public List<IDeviceRightsObject> Objects { get; } = new List<IDeviceRightsObject>();
        public IDeviceRightsObject[] TopLevelObjects => Objects.ToArray();
    }

    public class DeviceRightsObject : IDeviceRightsObject2
    {
        private readonly List<DeviceRightsObject> _children = new List<DeviceRightsObject>();
        private readonly Dictionary<string, DevicePermissions[]> _permissions = new Dictionary<string, DevicePermissions[]>();

        public DeviceRightsObject(string stName, DeviceRightsObject parent = null,
            DevicePermissions available = DevicePermissions.View | DevicePermissions.Modify | DevicePermissions.Execute | DevicePermissions.AddRemoveChildren)
        {
            Name = stName;
            Parent = parent;
            AvailablePermissions = available;
            parent?._children.Add(this);
        }

        public string Name { get; }
        public DeviceRightsObject Parent { get; }
        public IDeviceRightsObject ParentObject => Parent;
        public IDeviceRightsObject[] ChildObjects => _children.ToArray<IDeviceRightsObject>();
        public DevicePermissions AvailablePermissions { get; }

        public bool GetPermissions(string stGroup, out DevicePermissions grantedPermissions, out DevicePermissions deniedPermissions)
        {
            bool bFound = _permissions.TryGetValue(stGroup, out DevicePermissions[] entry);
            grantedPermissions = bFound ? entry[0] : DevicePermissions.None;
            deniedPermissions = bFound ? entry[1] : DevicePermissions.None;
            return bFound;
        }

        public void SetPermissions(string stGroup, DevicePermissions grantedPermissions, DevicePermissions deniedPermissions)
        {
            _permissions[stGroup] = new[] { grantedPermissions, deniedPermissions };
        }
    }
}
