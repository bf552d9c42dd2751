// Stand-in for the IDE's table of accepted diff modifications (PELTELOR.ElreVia.ProjectCompare): empty.
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.ProjectCompare
{
    [TypeGuid("{3b6f2a41-0c7d-4e58-9a12-5d8e7f6a4b21}")]
    public class DiffModificationsTable : IDiffModificationsTable
    {
    }
}
