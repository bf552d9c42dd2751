// Stand-in for the IDE's tree-table label renderer: draws a cell's value as text with the
// row's colours; derived renderers override DrawCell.
using System;
using System.Drawing;

namespace PELTELOR.ElreVia.Controls.Controls
{
    public class LabelTreeTableViewRenderer : ITreeTableViewRenderer
    {
        public static readonly LabelTreeTableViewRenderer NormalString = new LabelTreeTableViewRenderer(false);

        public LabelTreeTableViewRenderer(bool bPathEllipses)
        {
            PathEllipses = bPathEllipses;
        }

        public bool PathEllipses { get; }

        public virtual void DrawCell(TreeTableViewNode node, int nColumnIndex, Graphics g)
        {
            Rectangle rect = node.GetBounds(nColumnIndex, CellBoundsPortion.CellValue);
            using (Brush back = GetBackColorBrush(node, nColumnIndex))
                g.FillRectangle(back, rect);
            using (Brush fore = GetForeColorBrush(node, nColumnIndex))
                g.DrawString(ConvertToString(node.CellValues[nColumnIndex]), node.View.Font, fore, rect, GetStringFormat(node.View, nColumnIndex));
        }

        /// <summary>The text the stand-in view shows for a cell value of this column.</summary>
        public string GetCellText(object value) => ConvertToString(value);

        protected virtual string ConvertToString(object value) => value == null ? string.Empty : Convert.ToString(value);

        protected virtual StringFormat GetStringFormat(TreeTableView view, int nColumnIndex) => new StringFormat(StringFormatFlags.NoWrap) { Trimming = StringTrimming.EllipsisCharacter };

        protected virtual Brush GetBackColorBrush(TreeTableViewNode node, int nColumnIndex) => new SolidBrush(node.Selected ? SystemColors.Highlight : node.View.BackColor);

        protected virtual Brush GetForeColorBrush(TreeTableViewNode node, int nColumnIndex) => new SolidBrush(node.Selected ? SystemColors.HighlightText : node.View.ForeColor);

        protected virtual FontStyle GetFontStyle(TreeTableViewNode node, int nColumnIndex) => FontStyle.Regular;
    }
}
