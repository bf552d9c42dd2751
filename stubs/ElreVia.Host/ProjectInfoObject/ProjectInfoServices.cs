// Stand-in for the IDE's project information services: signing is activated by the value ActivateSigning only.
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.ProjectInfoObject
{
    [TypeGuid("{8c3d6a51-2e7f-4b90-9d14-6a2e5f8c1b73}")]
    public class ProjectInfoServices : IProjectInfoServices3
    {
        public bool GetActivateSigning(IProjectInfoObject projectInfo, out bool bSignWithStrongName)
        {
            bSignWithStrongName = false;
            return projectInfo != null && projectInfo.GetValue("ActivateSigning") is bool b && b;
        }
    }
}
