// Stand-in for the IDE's standard command, version 2: batch arguments for a call from a context menu.
namespace PELTELOR.ElreVia.Core.Commands
{
    public interface IStandardCommand2 : IStandardCommand
    {
        string[] CreateBatchArguments(bool bContextMenu);
    }
}
