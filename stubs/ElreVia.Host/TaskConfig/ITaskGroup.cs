// Stand-in for the IDE's task group (PELTELOR.ElreVia.TaskConfig): tasks of a group run on its core.
namespace PELTELOR.ElreVia.TaskConfig
{
    public interface ITaskGroup
    {
        string Groupname { get; set; }
        int Core { get; set; }
        bool CheckGroup { get; set; }
        bool DefaultGroup { get; set; }
    }
}
