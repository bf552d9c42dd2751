// Stand-in for the IDE's interface of an object that needs further entries of an import
// (PELTELOR.ElreVia.Core.Compatibility).
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Core.Compatibility
{
    public interface IObjectWithImportDependencies
    {
        IEnumerable<IPSObjectStreamEntry> GetAdditionalEntriesToImport(IEnumerable<IPSObjectStreamEntry> entries);
    }
}
