// Stand-in for the IDE's engine: the one shared object that hands the parts the frame, the
// projects, the resource manager and the message service.
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core
{
    [TypeGuid("{6a1d2f0e-4b57-4c3e-9f0a-0e1a5d3c7b01}")]
    public partial class Engine : IEngine9
    {
        public static Engine Instance => (Engine)ComponentModel.ComponentModel.Singleton.GetSharedInstance(typeof(Engine));

        public IResourceManager ResourceManager { get; } = new ResourceManager();

        /// <summary>The main window's frame; null in batch (the host program's batch options).</summary>
        public IFrame Frame { get; set; } = new Frame();

        public IProjectManager Projects { get; set; } = new ProjectManager();

        public IMessageService MessageService { get; set; } = new MessageService();
    }
}
