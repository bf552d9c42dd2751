// Stand-in for the IDE's hint panel (PELTELOR.ElreVia.Controls.Controls): a line of hint text in
// caption colours.
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Controls
{
    public class CaptionStyleHintPanel : Panel
    {
        private readonly Label _label = new Label { Dock = DockStyle.Fill, AutoEllipsis = true };

        public CaptionStyleHintPanel()
        {
            Controls.Add(_label);
        }

        public string HintText
        {
            get => _label.Text;
            set => _label.Text = value;
        }
    }
}
