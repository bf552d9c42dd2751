// Stand-in for the IDE's version value of the project information.
using System;

namespace PELTELOR.ElreVia.ProjectInfoObject
{
    public interface IVersion
    {
        Version ToVersion();

        void FromVersion(Version version);

        void FromString(string stVersion);
    }
}
