// Stand-in for the IDE's message storage: keeps the messages per category (by its type) in
// memory; in batch each added message is also written to standard output.
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Messages
{
    [TypeGuid("{3d5c8f7e-1b2a-4c6d-9e8f-0a1b2c3d4e5f}")]
    public class MessageStorage : IMessageStorage3
    {
        private readonly Dictionary<Type, List<IMessage>> _messages = new Dictionary<Type, List<IMessage>>();

        public static event Action<IMessageCategory, IMessage> MessageAdded;

        public void AddMessage(IMessageCategory category, IMessage message)
        {
            lock (_messages)
            {
                if (!_messages.TryGetValue(category.GetType(), out List<IMessage> list))
                    _messages[category.GetType()] = list = new List<IMessage>();
                list.Add(message);
            }
            if (!MessageService.Interactive)
                Console.WriteLine("[" + category.Text + "] " + message.Severity + ": " + message.Text);
            MessageAdded?.Invoke(category, message);
        }

        public void ClearMessages(IMessageCategory category)
        {
            lock (_messages)
                _messages.Remove(category.GetType());
        }

        public IMessage[] GetMessages(IMessageCategory category)
        {
            lock (_messages)
                return _messages.TryGetValue(category.GetType(), out List<IMessage> list) ? list.ToArray() : new IMessage[0];
        }

        public void RemoveMessages(IMessageCategory category, Predicate<IMessage> match)
        {
            lock (_messages)
            {
                if (_messages.TryGetValue(category.GetType(), out List<IMessage> list))
                    list.RemoveAll(match);
            }
        }
    }
}
