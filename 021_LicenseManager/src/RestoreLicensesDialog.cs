using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.LicenseManagement;

namespace LicenseManager
{
	/// <summary>
	/// Restores the licences of a ticket on a device's container, from the local backup of that
	/// device or else from the licence server.
	/// </summary>
	internal class RestoreLicensesDialog : Form
	{
		private readonly TextBox _tbTicket = new TextBox { Dock = DockStyle.Top };
		private ILicenseContext _context;
		private ILicenseContainer3 _container;

		public RestoreLicensesDialog()
		{
			Text = Strings.LicenseManagerDialogCmRestoreLicense;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			ClientSize = new System.Drawing.Size( 400, 90 );
			var ok = new Button { Text = "OK", Dock = DockStyle.Bottom };
			ok.Click += OnOkClick;
			var cancel = new Button { Text = Strings.Cancel, DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
			Controls.Add( _tbTicket );
			Controls.Add( new Label { Text = Strings.ReturnLicensesDialog_Ticket, Dock = DockStyle.Top } );
			Controls.Add( ok );
			Controls.Add( cancel );
			CancelButton = cancel;
		}

		public void Initialize( ILicenseContext context, ILicenseContainer3 container )
		{
			_context = context;
			_container = container ?? throw new ArgumentNullException( nameof( container ) );
		}

		/// <summary>
		/// Backups are kept per device serial; a device without one is restored by the container serial.
		/// </summary>
		private string DeviceSerial
		{
			get
			{
				string serial = ( _context?.OnlineDevice as IOnlineDevice21 )?.TargetDescription is ITargetDescription4 td ? td.SerialNumber : null;
				return string.IsNullOrEmpty( serial ) ? _container.SerialNumber : serial;
			}
		}

		private void OnOkClick( object sender, EventArgs e )
		{
			if( string.IsNullOrWhiteSpace( _tbTicket.Text ) )
			{
				APEnvironment.MessageService.Error( Properties.Resources.InvalidTicketId, "RestoreNoTicket" );
				return;
			}
			try
			{
				Cursor = Cursors.WaitCursor;
				_container.RestoreLicense( DeviceSerial, _tbTicket.Text.Trim() );
				DialogResult = DialogResult.OK;
			}
			catch( Exception ex )
			{
				APEnvironment.MessageService.Error( ex.Message, "RestoreLicenseError" );
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}
	}
}
