// Stand-in for the IDE's engine (continued): the parts of it that the object manager and the
// project format use (editors, lengthy operations, OEM settings, the recovery folder).
using ELREVIA.ProjectFormat.Engine;

namespace PELTELOR.ElreVia.Core
{
    public partial class Engine : IProjectRecoveryHandler
    {
        public IEditorManager EditorManager { get; } = new EditorManager();

        public IProgressCallback StartLengthyOperation() => new ProgressCallback();

        public IOEMCustomization OEMCustomization { get; } = new OEMCustomization();

        /// <summary>The working folder of the primary project, kept for recovery (never used here).</summary>
        public string UnsavedDataDirectory { get; set; }
    }
}
