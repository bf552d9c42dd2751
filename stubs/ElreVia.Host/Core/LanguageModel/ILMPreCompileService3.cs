// Stand-in for the IDE's precompile service, version 3: the messages of parsed statements.
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILMPreCompileService3 : ILMPreCompileService
    {
        IEnumerable<IMessage> GetExprementMessages(IStatement statement);
    }
}
