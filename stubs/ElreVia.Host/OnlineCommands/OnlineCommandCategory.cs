// Stand-in for the IDE's "Online" menu category (PELTELOR.ElreVia.OnlineCommands), also the page
// of the message view for the online commands' results.
using System.Drawing;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.OnlineCommands
{
    [TypeGuid("{8d2f4a60-1c7e-4b95-a3d2-6e0f9b1c5a47}")]
    public class OnlineCommandCategory : ICommandCategory, IMessageCategory
    {
        public string Text => "Online";

        public string Description => "Login, download and execution control of the active application";

        public Icon Icon => null;
    }
}
