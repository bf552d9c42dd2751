// Stand-in for the IDE's message interface, version 3 (no further members used).
namespace PELTELOR.ElreVia.Core.Messages
{
    public interface IMessage3 : IMessage
    {
    }
}
