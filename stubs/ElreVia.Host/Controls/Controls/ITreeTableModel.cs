// Stand-in for the IDE's tree-table control (PELTELOR.ElreVia.Controls.Controls): the rows (under an
// invisible sentinel) and the columns that a TreeTableView shows.
namespace PELTELOR.ElreVia.Controls.Controls
{
    public interface ITreeTableModel
    {
        ITreeTableNode Sentinel { get; }
        int ColumnCount { get; }
        string GetColumnName(int nColumnIndex);
    }
}
