// Stand-in compiler: the precompile messages of statements parsed by the stand-in (syntax errors).
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal class StandInPreCompileService : ILMPreCompileService3
    {
        public ILMPreCompileSet GetPreCompileSet(System.Guid guidApplication) => new StandInPreCompileSet(guidApplication);

        /// <summary>The stand-in does not know which application a signature comes from.</summary>
        public ILMPreCompileSet GetPrecompileSetOfSignature(ISignature signature) => new StandInPreCompileSet(System.Guid.Empty);

        public IEnumerable<IMessage> GetExprementMessages(IStatement statement)
        {
            IEnumerable<IStatement> statements = statement is ISequenceStatement sequence ? sequence.Statements : new[] { statement };
            return statements.OfType<StandInStatement>().Where(s => s.Error != null)
                .Select(s => (IMessage)new StandInMessage(Severity.Error, s.Error)).ToList();
        }
    }
}
