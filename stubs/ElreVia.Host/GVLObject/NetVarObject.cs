// Stand-in for the IDE's network variable list as the code generation sees it
// (PELTELOR.ElreVia.GVLObject): a sender or receiver list with its settings and variables.
using System;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.GVLObject
{
    public class NetVarObject
    {
        public bool IsSender { get; set; }
        public INetVarProperties NetVarProperties { get; set; }
        public Guid ObjectGuid { get; set; }
        public IVariable[] Variables { get; set; } = new IVariable[0];
    }
}
