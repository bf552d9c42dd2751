// Stand-in for the IDE's exception of a batch command that needs the user interface.
namespace PELTELOR.ElreVia.Core.Commands
{
    public class BatchInteractiveException : BatchArgumentException
    {
        public BatchInteractiveException(string[] batchCommand)
            : base(string.Join(" ", batchCommand) + ": needs the user interface") { }
    }
}
