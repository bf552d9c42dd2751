// Stand-in for the IDE's tree-table node, version 2 (PELTELOR.ElreVia.Controls.Controls): a row with tool tips.
namespace PELTELOR.ElreVia.Controls.Controls
{
    public interface ITreeTableNode2 : ITreeTableNode
    {
        /// <summary>The tool tip of the row's cell in that column, or null.</summary>
        string GetToolTipText(int nColumnIndex);
    }
}
