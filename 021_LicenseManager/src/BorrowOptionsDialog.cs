/*
 * A form that offers the available containers and a day count, then returns the chosen container
 * and the count converted to seconds. OK stays disabled when there is no container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LicenseManager
{
	/// <summary>
	/// Asks where a licence is borrowed to and for how many days (at most the licence's maximum
	/// borrow time).
	/// </summary>
	internal class BorrowOptionsDialog : Form
	{
		private readonly ComboBox _cbContainer = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
		private readonly NumericUpDown _nudDays = new NumericUpDown { Minimum = 1, Dock = DockStyle.Top };

		/// <summary>
		/// The day limit uses integer division. For example, a maxBorrowSeconds of 200000 gives at
		/// most 2 days, and anything under 86400 gives 1.
		/// </summary>
		public BorrowOptionsDialog( IList<CmContainer> containers, uint maxBorrowSeconds )
		{
			Text = Strings.BorrowOptionsDialog_Title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			ClientSize = new System.Drawing.Size( 360, 130 );

			_cbContainer.Items.AddRange( containers.Cast<object>().ToArray() );
			if( _cbContainer.Items.Count > 0 )
			{
				// The first container is preselected, so OK returns a container without the user
				// choosing one.
				_cbContainer.SelectedIndex = 0;
			}
			// Whole days, at least one even when the licence allows less.
			_nudDays.Maximum = Math.Max( 1, maxBorrowSeconds / 86400 );
			_nudDays.Value = 1;

			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom, Enabled = _cbContainer.Items.Count > 0 };
			var cancel = new Button { Text = Strings.Cancel, DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
			Controls.Add( _nudDays );
			Controls.Add( new Label { Text = Strings.BorrowOptionsDialog_Days, Dock = DockStyle.Top } );
			Controls.Add( _cbContainer );
			Controls.Add( new Label { Text = Strings.BorrowOptionsDialog_Container, Dock = DockStyle.Top } );
			Controls.Add( ok );
			Controls.Add( cancel );
			AcceptButton = ok;
			CancelButton = cancel;
		}

		public CmContainer GetChoosenCmContainer()
		{
			// Null when nothing is selected, which happens only with an empty container list.
			return _cbContainer.SelectedItem as CmContainer;
		}

		public uint GetBorrowSeconds()
		{
			// For example, 3 days gives 259200 seconds. The day maximum comes from a uint second
			// count, so the product stays within uint.
			return (uint)_nudDays.Value * 86400u;
		}
	}
}
