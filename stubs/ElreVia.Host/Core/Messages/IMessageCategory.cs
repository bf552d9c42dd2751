// Stand-in for the IDE's message category (a page of the message view).
using System.Drawing;

namespace PELTELOR.ElreVia.Core.Messages
{
    public interface IMessageCategory
    {
        string Text { get; }
        Icon Icon { get; }
    }
}
