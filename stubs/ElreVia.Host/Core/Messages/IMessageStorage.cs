// Stand-in for the IDE's message storage (the contents of the message view).
namespace PELTELOR.ElreVia.Core.Messages
{
    public interface IMessageStorage
    {
        void AddMessage(IMessageCategory category, IMessage message);
        void ClearMessages(IMessageCategory category);
        IMessage[] GetMessages(IMessageCategory category);
    }
}
