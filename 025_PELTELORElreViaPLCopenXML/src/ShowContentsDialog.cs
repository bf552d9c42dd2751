/*
 * A form that shows a file's path as its title and its whole text in a read-only monospace box
 * with both scroll bars and no word wrap; Initialize fills it before it is shown.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.PLCopenXML;

/// <summary>
/// Shows the text of the PLCopen XML file, read-only.
/// </summary>
public class ShowContentsDialog : Form
{
    private readonly TextBox _textBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9f) };

    public ShowContentsDialog()
    {
        ClientSize = new Size(640, 480);
        StartPosition = FormStartPosition.CenterParent;
        Controls.Add(_textBox);
    }

    internal void Initialize(IPLCopenXMLFile file)
    {
        Text = file.Path;
        _textBox.Text = file.Text;
    }
}
