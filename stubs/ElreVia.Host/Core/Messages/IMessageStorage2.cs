// Stand-in for the IDE's message storage with removal of messages.
using System;

namespace PELTELOR.ElreVia.Core.Messages
{
    public interface IMessageStorage2 : IMessageStorage
    {
        void RemoveMessages(IMessageCategory category, Predicate<IMessage> match);
    }
}
