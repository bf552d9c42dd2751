// Stand-in for the IDE's engine interfaces (PELTELOR.ElreVia.Core).
namespace PELTELOR.ElreVia.Core
{
    public interface IEngine
    {
        IResourceManager ResourceManager { get; }
        IFrame Frame { get; }
        IProjectManager Projects { get; }
        IMessageService MessageService { get; }
    }

    public interface IEngine3 : IEngine { }

    public interface IEngine8 : IEngine3 { }

    public interface IEngine9 : IEngine8 { }
}
