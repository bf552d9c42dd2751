// Stand-in for the IDE's compile utilities, version 7 (PELTELOR.ElreVia.LanguageModelUtilities);
// declaration only.
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.LanguageModelUtilities
{
    public interface ICompileUtilities7 : ICompileUtilities3
    {
        /// <summary>True when a message says an online variable reference cannot be resolved.</summary>
        bool ContainsOnlineVarReferenceRelevantError(IEnumerable<IMessage> messages);
    }
}
