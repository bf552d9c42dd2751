/*
 * Draws tree table cells like the label renderer, and paints a yellow box behind the first
 * occurrence of the filter text. The owner sets Filter and RelevantColumns. A column is
 * highlighted only when the flag from CrossRefNode.GetCrossRefTextualFilter is in RelevantColumns.
 * For the context column, the node's formatted code snippet is measured and drawn instead of the
 * plain text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.CrossReferenceView
{
	internal sealed class HighlightningTreeTableViewRenderer : LabelTreeTableViewRenderer
	{
		private string _stFilter = null;
		private ECrossRefTextualFilter _eRelevantColumns = ECrossRefTextualFilter.None;

		internal HighlightningTreeTableViewRenderer()
			: base(false)
		{
		}

		internal string Filter
		{
			set { _stFilter = value; }
		}
		internal ECrossRefTextualFilter RelevantColumns
		{
			set { _eRelevantColumns = value; }
		}

		public override void DrawCell(TreeTableViewNode node, int nColumnIndex, Graphics g)
		{
			if (node == null)
				throw new ArgumentNullException("node");
			if (g == null)
				throw new ArgumentNullException("g");

			TreeTableView view = node.View;
			if (view == null)
				throw new ArgumentException("The node is not associated with a view.");

			Rectangle rect = node.GetBounds(nColumnIndex, CellBoundsPortion.CellValue);
			String text = ConvertToString(node.CellValues[nColumnIndex]);

			StringFormat format = GetStringFormat(view, nColumnIndex);

			using (Brush brush = this.GetBackColorBrush(node, nColumnIndex))
			{
				g.FillRectangle(brush, rect);
			}
			// The text starts 2 px into the cell, and the highlight offset is measured from this
			// shifted left edge.
			rect.X += 2;     // padding

			FormattedString codeSnippet = null;
			if (nColumnIndex == (int)Common.COLUMN_INDEXES.CONTEXT)
			{
				var crossRefNode = view.GetModelNode(node) as CrossRefNode;
				if (null != crossRefNode)
				{
					codeSnippet = crossRefNode.ContextOfOccurrence;
				}
			}

			const TextFormatFlags FLAGS = TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
			using (Brush brush = this.GetForeColorBrush(node, nColumnIndex))
			{
				Font font = null;
				try
				{
					// A new font applies the node's font style for this cell and is disposed in
					// the finally block.
					font = new Font(view.Font, this.GetFontStyle(node, nColumnIndex));

					// draw highlightning
					bool bRelevantColumn = true;

					if (bRelevantColumn)
					{
						var colFilter = CrossRefNode.GetCrossRefTextualFilter((Common.COLUMN_INDEXES)nColumnIndex);

						bRelevantColumn = ((colFilter & _eRelevantColumns) != 0);
					}

					int filterPos = -1;

					if (bRelevantColumn)
					{
						// The match ignores case using ordinal comparison. An empty or unset
						// filter gives no highlight.
						filterPos = string.IsNullOrEmpty(_stFilter) ? -1 : text.IndexOf(_stFilter, StringComparison.OrdinalIgnoreCase);

						bRelevantColumn = (filterPos >= 0);
					}

					if (bRelevantColumn)
					{
						int prefixWidth = 0;
						int filterWidth = 0;

						if (codeSnippet == null)
						{
							string strPrefix = text.Substring(0, filterPos);
							string strFilter = text.Substring(filterPos, _stFilter.Length);

							// Measuring the text between "<" and ">" and then subtracting the
							// width of "<>" cancels the padding that MeasureText adds. For
							// example, if "<ab>" measures 30 px and "<>" measures 12 px, the
							// prefix "ab" counts as 18 px.
							prefixWidth = (TextRenderer.MeasureText("<" + strPrefix + ">", font).Width
											- TextRenderer.MeasureText("<>", font).Width);
							filterWidth = (TextRenderer.MeasureText("<" + strFilter + ">", font).Width
											- TextRenderer.MeasureText("<>", font).Width);
						}
						else
						{
							// Snippets are drawn by FormattedString.DrawText rather than
							// TextRenderer, so the snippet measures its own prefix and match
							// widths.
							codeSnippet.MeasureSubstrings(font, filterPos, _stFilter.Length, out prefixWidth, out filterWidth);
						}

						var filterRect = new Rectangle(rect.X + prefixWidth, rect.Y, filterWidth, rect.Height);

						// The draw rectangle is clipped vertically.
						// Not doing so would result in double-height rectangles on the "selected last" cell.
						filterRect = Rectangle.Intersect(new Rectangle(rect.X, rect.Y, rect.Width - 2, rect.Height), filterRect);
						// highlight filter
						g.FillRectangle(Brushes.Yellow, filterRect);
					}

					// Brushes that are not solid fall back to black text.
					Color foreColor = Color.Black;
					if (brush is SolidBrush)
					{
						foreColor = ((SolidBrush)brush).Color;
					}
					if (null == codeSnippet)
					{
						TextRenderer.DrawText(g, text, font, rect, foreColor, FLAGS);
					}
					else
					{
						codeSnippet.DrawText(g, ref rect, ref font, ref foreColor, FLAGS);
					}
				}
				finally
				{
					if (font != null)
						font.Dispose();
				}
			}
		}
	}
}
