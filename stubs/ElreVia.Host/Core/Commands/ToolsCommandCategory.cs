// Stand-in for the IDE's standard "Tools" menu category (PELTELOR.ElreVia.Core.Commands).
using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Commands
{
    [TypeGuid("{7C5B3E10-2A9D-4E5F-8C61-0D4B2F7A9E33}")]
    public class ToolsCommandCategory : ICommandCategory
    {
        public static Guid TypeGuid => new Guid("{7C5B3E10-2A9D-4E5F-8C61-0D4B2F7A9E33}");

        public string Text => "Tools";

        public string Description => "Tools";
    }
}
