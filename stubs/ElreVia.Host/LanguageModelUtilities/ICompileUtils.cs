// Stand-in for the IDE's compile utilities: parse and typify an expression in an application.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.LanguageModelUtilities
{
    public interface ICompileUtils
    {
        IExpression ParseAndTypifyExpression(Guid applicationGuid, string stExpression, int nSignatureId, out IEnumerable<IMessage> messages);
    }
}
