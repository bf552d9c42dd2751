// Stand-in for the IDE's project contexts (ELREVIA.ProjectFormat): where a project is read from or
// written to, and for which profile.
using System.IO;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;

namespace ELREVIA.ProjectFormat
{
    public interface IProjectContext
    {
    }

    public interface IV3ProjectContext : IProjectContext
    {
        Stream Stream { get; }
        string StreamName { get; }
        /// <summary>The profile to save for; null for the project's own.</summary>
        Profile Profile { get; }
        string ProfileName { get; }
        IProfileInformation ExtractProfileInfo();
    }
}
