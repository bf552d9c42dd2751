// Stand-in for the vendor syntax-highlighting text editor control: a multi-line Windows Forms
// text box with line/column access to the caret and the selection.
using System;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Controls
{
    public class SynEdControl : TextBox
    {
        public SynEdControl()
        {
            Multiline = true;
            ScrollBars = ScrollBars.Both;
            WordWrap = false;
            AcceptsTab = true;
            Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9f);
        }

        /// <summary>The character index of a line and column of the text.</summary>
        public int GetCharIndex(int nLine, int nColumn)
        {
            string[] lines = Text.Replace("\r\n", "\n").Split('\n');
            int index = 0, nl = Text.Contains("\r\n") ? 2 : 1;
            for (int i = 0; i < nLine && i < lines.Length; i++)
                index += lines[i].Length + nl;
            return Math.Min(index + Math.Max(0, nColumn), Text.Length);
        }

        /// <summary>The line and column of a character index of the text.</summary>
        public void GetLineAndColumn(int nCharIndex, out int nLine, out int nColumn)
        {
            string before = Text.Substring(0, Math.Min(nCharIndex, Text.Length)).Replace("\r\n", "\n");
            nLine = before.Length - before.Replace("\n", "").Length;
            nColumn = before.Length - (before.LastIndexOf('\n') + 1);
        }
    }
}
