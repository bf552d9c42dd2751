// Stand-in for the IDE's breakpoint manager (PELTELOR.ElreVia.Core.Online); declaration only
// (part 003's BPManager serves it).
using System;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Core.Online
{
    public interface IBPManager
    {
        uint GetExecutionpointsCRC(Guid guidApplication);
    }

    public interface IBPManager8 : IBPManager
    {
        /// <summary>The call stack entry the user selected, or null.</summary>
        IDataLocationInformation GetCurrentCallstackEntry(Guid guidApplication);
    }
}
