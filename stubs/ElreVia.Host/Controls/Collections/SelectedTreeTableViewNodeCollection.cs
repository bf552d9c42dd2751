// Stand-in for the IDE's tree-table control (PELTELOR.ElreVia.Controls.Collections): the selected view nodes.
using System.Collections.Generic;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.Controls.Collections
{
    public class SelectedTreeTableViewNodeCollection : List<TreeTableViewNode>
    {
    }
}
