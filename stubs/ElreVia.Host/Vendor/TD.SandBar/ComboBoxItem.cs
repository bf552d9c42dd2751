// Stand-in for the vendor toolbar library TD.SandBar: a combo box on a toolbar.
using System.Windows.Forms;

namespace TD.SandBar
{
    public class ComboBoxItem : ToolbarItemBase
    {
        public ComboBoxItem() : base(new ToolStripComboBox()) { }

        public ComboBox ComboBox => ((ToolStripComboBox)Item).ComboBox;

        public ComboBox.ObjectCollection Items => ComboBox.Items;

        public ComboBoxStyle DropDownStyle { get => ComboBox.DropDownStyle; set => ComboBox.DropDownStyle = value; }

        public int ControlHeight { get; set; }

        public int MinimumControlWidth
        {
            get => Item.Width;
            set => ((ToolStripComboBox)Item).Size = new System.Drawing.Size(value, Item.Height);
        }

        /// <summary>
        /// Only stored; unlike in TD.SandBar, the combo box never fills the toolbar.
        /// </summary>
        public bool Stretch { get; set; }
    }
}
