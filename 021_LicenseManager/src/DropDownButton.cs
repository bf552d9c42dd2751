/*
 * A WinForms button that can also act as a drop-down: when Menu is set, a left click in a strip
 * along its right edge opens that menu at the click point instead of a normal press. Painting adds
 * a small arrow and a dotted divider over that strip. SplitWidth sets the strip's width and starts
 * at 20. At zero, the whole button opens the menu and no arrow is drawn.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LicenseManager
{
	public class DropDownButton : Button
	{
		[DefaultValue( null ), Browsable( true ), DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		public ContextMenuStrip Menu
		{
			get;
			set;
		}

		[DefaultValue( 20 ), Browsable( true ), DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		public int SplitWidth
		{
			get;
			set;
		}

		public DropDownButton()
		{
			SplitWidth = 20;
		}

		protected override void OnMouseDown( MouseEventArgs mevent )
		{
			// The hit area is the rightmost SplitWidth pixels; for example, Width 100 and
			// SplitWidth 20 give x from 80 to 99.
			var rect = new Rectangle( Width - SplitWidth, 0, SplitWidth, Height );
			if( SplitWidth == 0 )
			{
				rect = new Rectangle( 0, 0, Width, Height );
			}
			if( Menu != null && mevent.Button == MouseButtons.Left && rect.Contains( mevent.Location ) )
			{
				Menu.Show( this, mevent.Location );
				// Returning here skips base.OnMouseDown, so a click that opens the menu gets no
				// normal button press handling.
				return;
			}
			base.OnMouseDown( mevent );
		}

		protected override void OnPaint( PaintEventArgs pevent )
		{
			base.OnPaint( pevent );
			if( Menu != null && SplitWidth > 0 )
			{
				// Draw button
				int xpos = ClientRectangle.Width - 14;
				int ypos = ClientRectangle.Height/2 - 1;

				var brush = this.Enabled ? SystemBrushes.ControlText : SystemBrushes.ButtonShadow;

				var points = new Point[3];
				// The arrow is a downward triangle 7 px wide and 4 px tall, always 14 px from the
				// right edge, whatever SplitWidth is.
				points[0] = new Point( xpos, ypos );
				points[1] = new Point( xpos + 7, ypos );
				points[2] = new Point( xpos + 3, ypos + 4 );

				pevent.Graphics.FillPolygon( brush, points );

				// Draw line
				int xpos2 = ClientRectangle.Width - SplitWidth;
				int ypos2 = ypos - 4;
				int ypos3 = ypos + 8;

				var dotPen = new Pen( Brushes.DarkGray );
				dotPen.DashStyle = DashStyle.Dot;
				// The using block disposes the pen right after the line is drawn.
				using( var pen = dotPen )
				{
					pevent.Graphics.DrawLine( pen, xpos2, ypos2, xpos2, ypos3 );
				}
			}
		}
	}
}
