// Stand-in for the IDE's identifier info flags.
using System;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    [Flags]
    public enum IdentifierInfoFlag
    {
        None = 0,
        LocalVariable = 1,
        GlobalVariable = 2,
        Signature = 4,
        Member = 8,
        GlobalScope = 256
    }
}
