// Stand-in for the IDE's profile extension dialog: extends a profile by the plug-ins of missing
// types (the misspelt Initalize is the IDE's name). No implementation is registered here.
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Core.Components
{
    public enum ProfileExtensionResult
    {
        Success,
        UseInformationalProfile,
        Cancel
    }

    public interface IProfileExtensionDialog2
    {
        void Initalize(Profile profile, string stProfileName, IEnumerable<MissingTypeInformation2> missingTypes);
        void Execute();
        ProfileExtensionResult Result { get; }
        /// <summary>The profile file the dialog produced or chose.</summary>
        string ProfileToUse { get; }
    }
}
