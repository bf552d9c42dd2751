// Stand-in for the IDE's message storage interface, version 3 (no further members used).
namespace PELTELOR.ElreVia.Core.Messages
{
    public interface IMessageStorage3 : IMessageStorage2
    {
    }
}
