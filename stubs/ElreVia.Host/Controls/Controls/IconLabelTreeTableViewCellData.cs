// Stand-in for the IDE's tree-table control (PELTELOR.ElreVia.Controls.Controls): a cell value of an icon and a text.
using System.Drawing;

namespace PELTELOR.ElreVia.Controls.Controls
{
    public class IconLabelTreeTableViewCellData
    {
        public IconLabelTreeTableViewCellData(Image image, string label)
        {
            Image = image;
            Label = label;
        }

        /// <summary>A label given as any object shows its text.</summary>
        public IconLabelTreeTableViewCellData(Image image, object label) : this(image, label?.ToString())
        {
        }

        public Image Image { get; }

        public string Label { get; }

        public override string ToString() => Label;
    }
}
