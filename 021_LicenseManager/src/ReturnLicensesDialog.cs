/*
 * Initialize must run before the dialog is shown. It lists the container's valid licences and
 * fills the server box with the first activation URL it meets. OK sends the trimmed ticket, the
 * chosen licence's firm code and the trimmed server to the container's ReturnLicense. On success
 * the dialog reports it and closes with OK; on any exception it shows the message and stays open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.LicenseManagement;

namespace LicenseManager
{
	/// <summary>
	/// Returns the licences of a ticket from a container to the licence server: the user gives the
	/// ticket and the server and picks the licence whose firm code the return is for.
	/// </summary>
	internal class ReturnLicensesDialog : Form
	{
		private readonly TextBox _tbTicket = new TextBox { Dock = DockStyle.Top };
		private readonly TextBox _tbServer = new TextBox { Dock = DockStyle.Top };
		/// <summary>
		/// DropDownList lets the user pick only entries that Initialize added, so SelectedItem is
		/// always a LicenseEntry or null.
		/// </summary>
		private readonly ComboBox _cbLicense = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
		private ILicenseContainer3 _container;

		public ReturnLicensesDialog()
		{
			Text = Strings.LicenseManagerDialogCmReturnLicense;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			ClientSize = new System.Drawing.Size( 400, 170 );
			var ok = new Button { Text = "OK", Dock = DockStyle.Bottom };
			ok.Click += OnOkClick;
			var cancel = new Button { Text = Strings.Cancel, DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
			// With DockStyle.Top, the control added last sits highest. The top-docked controls are
			// therefore added from bottom to top: the ticket label appears first and the licence
			// box last, above the buttons.
			Controls.Add( _cbLicense );
			Controls.Add( new Label { Text = Strings.ReturnLicensesDialog_License, Dock = DockStyle.Top } );
			Controls.Add( _tbServer );
			Controls.Add( new Label { Text = Strings.ReturnLicensesDialog_Server, Dock = DockStyle.Top } );
			Controls.Add( _tbTicket );
			Controls.Add( new Label { Text = Strings.ReturnLicensesDialog_Ticket, Dock = DockStyle.Top } );
			Controls.Add( ok );
			Controls.Add( cancel );
			CancelButton = cancel;
		}

		public void Initialize( ILicenseContainer3 container, IEnumerable<ILicenseInfo> licenses )
		{
			_container = container ?? throw new ArgumentNullException( nameof( container ) );
			// Only Valid licences are listed. If there are none, the list stays empty and OK asks
			// the user to select a licence.
			foreach( ILicenseInfo license in licenses.Where( l => l.State == LicenseState.Valid ) )
			{
				_cbLicense.Items.Add( new LicenseEntry( license ) );
				// Only the first activation URL found fills the box; later ones do not replace it.
				// For example, licences with URLs "", A and B give A. The user can still edit the
				// box.
				if( string.IsNullOrEmpty( _tbServer.Text ) && !string.IsNullOrEmpty( license.ActivationUrl ) )
				{
					_tbServer.Text = license.ActivationUrl;
				}
			}
			if( _cbLicense.Items.Count > 0 )
			{
				_cbLicense.SelectedIndex = 0;
			}
		}

		private void OnOkClick( object sender, EventArgs e )
		{
			var entry = _cbLicense.SelectedItem as LicenseEntry;
			// This is null when the list is empty, since Initialize selects index 0 only when
			// there are items.
			if( entry == null )
			{
				APEnvironment.MessageService.Error( Properties.Resources.SelectAtLeastOneLicense, "ReturnNoLicense" );
				return;
			}
			try
			{
				Cursor = Cursors.WaitCursor;
				// The server finds the licences of the ticket on the container.
				_container.ReturnLicense( _tbTicket.Text.Trim(), entry.License.FirmCode, _tbServer.Text.Trim(), Enumerable.Empty<uint>() );
				APEnvironment.MessageService.Information( Strings.LicenseSuccessfullyReturned, "ReturnLicenseSuccess" );
				DialogResult = DialogResult.OK;
			}
			catch( Exception ex )
			{
				APEnvironment.MessageService.Error( ex.Message, "ReturnLicenseError" );
			}
			finally
			{
				// This runs on success and on failure, so the wait cursor never stays after OK.
				Cursor = Cursors.Default;
			}
		}

		private class LicenseEntry
		{
			public LicenseEntry( ILicenseInfo license )
			{
				License = license;
			}

			public ILicenseInfo License { get; }

			/// <summary>
			/// The combo box shows this text, for example a licence named X under firm code 7
			/// appears as "X (7)".
			/// </summary>
			public override string ToString()
			{
				return License.Name + " (" + License.FirmCode + ")";
			}
		}
	}
}
