// Stand-in for the IDE's tree-table control (PELTELOR.ElreVia.Controls.Controls): one row of a tree-table model.
namespace PELTELOR.ElreVia.Controls.Controls
{
    public interface ITreeTableNode
    {
        bool HasChildren { get; }
        int ChildCount { get; }
        ITreeTableNode Parent { get; }
        ITreeTableNode GetChild(int nIndex);
        int GetIndex(ITreeTableNode node);
        object GetValue(int nColumnIndex);
        bool IsEditable(int nColumnIndex);
        void SetValue(int nColumnIndex, object value);
        void SwapChildren(int nIndex1, int nIndex2);
    }
}
