// Stand-in for the IDE's POU call entry of a task (PELTELOR.ElreVia.TaskConfig): a program the task
// calls, with the id used as message position.
namespace PELTELOR.ElreVia.TaskConfig
{
    public interface IPouObject
    {
        string Name { get; set; }
        long Id { get; }
        string Comment { get; set; }
    }
}
