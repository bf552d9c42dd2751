// Stand-in for the IDE's generic diff view (PELTELOR.ElreVia.ProjectCompare): what an object type
// hands the generic diff view, as rows of a name with its left and right value.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.ProjectCompare
{
    public interface IDiffGenericContentProvider
    {
        IEnumerable<DiffGenericRow> GetRows();
    }

    public class DiffGenericRow
    {
        public DiffGenericRow(string stName, string stLeft, string stRight)
        {
            Name = stName;
            Left = stLeft;
            Right = stRight;
        }

        public string Name { get; }
        public string Left { get; }
        public string Right { get; }
    }
}
