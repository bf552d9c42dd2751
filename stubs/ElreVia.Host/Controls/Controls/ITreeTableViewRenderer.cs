// Stand-in for the IDE's tree-table control (PELTELOR.ElreVia.Controls.Controls): how a column's cells
// are drawn and edited. The stand-in view shows every cell as text (its icon if it has one).
namespace PELTELOR.ElreVia.Controls.Controls
{
    public interface ITreeTableViewRenderer
    {
    }

    public interface ITreeTableViewEditor
    {
    }

    public class IconLabelTreeTableViewRenderer : ITreeTableViewRenderer
    {
        public static readonly IconLabelTreeTableViewRenderer NormalString = new IconLabelTreeTableViewRenderer();
    }

    public class TextBoxTreeTableViewEditor : ITreeTableViewEditor
    {
        public static readonly TextBoxTreeTableViewEditor TextBox = new TextBoxTreeTableViewEditor();
    }
}
