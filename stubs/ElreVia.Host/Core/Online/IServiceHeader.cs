// Stand-in for the IDE's service frame header (PELTELOR.ElreVia.Core.Online): the service group and
// service of a reply (a reply's group is the request's group with bit 0x80 set).
namespace PELTELOR.ElreVia.Core.Online
{
    public interface IServiceHeader
    {
        ushort CommandGroup { get; }
        ushort Command { get; }
    }

    public class ServiceHeader : IServiceHeader
    {
        public ServiceHeader(ushort usCommandGroup, ushort usCommand)
        {
            CommandGroup = usCommandGroup;
            Command = usCommand;
        }

        public ushort CommandGroup { get; }

        public ushort Command { get; }
    }
}
