// Stand-in for the IDE's information about a type that a project needs but the installation lacks
// (PELTELOR.ElreVia.Core.Objects): the type and the package that would bring it.
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    [Serializable]
    public class MissingTypeInformation
    {
        public MissingTypeInformation(Guid missingTypeGuid, Guid owningPackageId, string stOwningPackageName, Version owningPackageVersion)
        {
            MissingTypeGuid = missingTypeGuid;
            OwningPackageId = owningPackageId;
            OwningPackageName = stOwningPackageName;
            OwningPackageVersion = owningPackageVersion;
        }

        public Guid MissingTypeGuid { get; }
        public Guid OwningPackageId { get; }
        public string OwningPackageName { get; }
        public Version OwningPackageVersion { get; }
    }

    [Serializable]
    public class MissingTypeInformation2
    {
        public MissingTypeInformation2(Guid missingTypeGuid, string stPlugInName, Version plugInVersion, Guid owningPackageId, string stOwningPackageName, Version owningPackageVersion)
        {
            MissingTypeGuid = missingTypeGuid;
            PlugInName = stPlugInName;
            PlugInVersion = plugInVersion;
            OwningPackageId = owningPackageId;
            OwningPackageName = stOwningPackageName;
            OwningPackageVersion = owningPackageVersion;
        }

        public Guid MissingTypeGuid { get; }
        public string PlugInName { get; }
        public Version PlugInVersion { get; }
        public Guid OwningPackageId { get; }
        public string OwningPackageName { get; }
        public Version OwningPackageVersion { get; }
    }
}
