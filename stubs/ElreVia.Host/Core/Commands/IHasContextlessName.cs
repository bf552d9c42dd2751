// Stand-in for the IDE's interface of a command with another name where no context (menu) tells it apart.
namespace PELTELOR.ElreVia.Core.Commands
{
    public interface IHasContextlessName
    {
        string ContextlessName { get; }
    }
}
