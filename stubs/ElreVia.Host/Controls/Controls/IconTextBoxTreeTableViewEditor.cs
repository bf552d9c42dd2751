// Stand-in for the IDE's cell editor of an icon and a text (PELTELOR.ElreVia.Controls.Controls): the
// stand-in tree table edits no cells.
namespace PELTELOR.ElreVia.Controls.Controls
{
    public class IconTextBoxTreeTableViewEditor : ITreeTableViewEditor
    {
        public static readonly IconTextBoxTreeTableViewEditor TextBox = new IconTextBoxTreeTableViewEditor();
    }
}
