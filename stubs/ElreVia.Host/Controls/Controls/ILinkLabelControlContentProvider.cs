// Stand-in for the IDE's link label content (PELTELOR.ElreVia.Controls.Controls): a text with links
// in it, and what a click on a link does.
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Controls
{
    public interface ILinkLabelControlContentProvider
    {
        string Text { get; }

        /// <summary>The parts of the text that are links.</summary>
        LinkArea[] Links { get; }

        void LinkClicked(int nLinkIndex);
    }
}
