// Stand-in for the IDE's quick tip parameter cell.
using System.Drawing;

namespace PELTELOR.ElreVia.Controls.Controls
{
    public class QuickTipParameterCell
    {
        public QuickTipParameterCell(string stText, FontStyle fontStyle)
        {
            Text = stText;
            FontStyle = fontStyle;
        }

        public string Text { get; }
        public FontStyle FontStyle { get; }
    }
}
