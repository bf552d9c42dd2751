// Stand-in for the IDE's project information services; only the signing query is used.
namespace PELTELOR.ElreVia.ProjectInfoObject
{
    public interface IProjectInfoServices3
    {
        /// <summary>True if the project information activates signing of the compiled library.</summary>
        bool GetActivateSigning(IProjectInfoObject projectInfo, out bool bSignWithStrongName);
    }
}
