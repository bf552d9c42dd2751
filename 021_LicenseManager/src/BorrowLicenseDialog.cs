/*
 * Shows a window listing licenses from local and remote servers, and lets the user borrow from a
 * borrow-server license into a local container or return a borrowed client license.
 * RefreshLicenses rebuilds the list and stores each CmLicense in its item's Tag. DisableForm
 * either locks the controls while work runs or, when idle, enables the buttons that fit the single
 * selected license. The borrow and return handlers lock the form, call BorrowManager, refresh the
 * list, report the outcome through the message service and unlock the form again.
 */
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.LicenseManagement;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LicenseManager
{
	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_license_manager.htm")]
	public class BorrowLicenseDialog : Form
	{
		/// <summary>
		/// Client ids passed to ListAllCmContainers when gathering the target containers a license
		/// can be borrowed into.
		/// </summary>
		internal static readonly IEnumerable<string> BorrowClientIds = new List<string> { "1000", "2001" };

		private IContainer components;

		private Button _btnReturnLicense;

		private Button _btnBorrowLicense;

		private ListView _lvAvailableLicenses;

		private ColumnHeader chName;

		private ColumnHeader chServer;

		private ColumnHeader chCmContainer;

		private ColumnHeader chExpirationTime;

		private ColumnHeader chType;

		private ColumnHeader chTotalLicenses;

		private ColumnHeader chBorrowedLicenses;

		private ColumnHeader chFreeLicenses;

		private ColumnHeader chUsedLicenses;

		private Label label1;

		private Button _btnClose;

		private ILicenseContainer LicenseContainer { get; set; }

		/// <summary>
		/// Shown in the expiration column when a license has no effective expiration time.
		/// </summary>
		private readonly string _doesNotExpire = "-";

		public BorrowLicenseDialog(ILicenseContainer container)
		{
			InitializeComponent();
			RefreshLicenses();
			LicenseContainer = container;
		}

		private void RefreshLicenses()
		{
			DisableForm(inAction: true);
			_lvAvailableLicenses.Items.Clear();
			BorrowManager borrowManager = new BorrowManager();
			// Keeps every unexpired license, plus expired ones whose expiration lies within the
			// last seven days. For example, a license that expired three days ago is listed, and
			// one that expired ten days ago is dropped.
			foreach (CmLicense item in borrowManager.ListAllLicenses(includeRemoteServers: true, includeUserInformation: true, cmContainer: null).Where((CmLicense p) => !p.IsExpired || p.EffectiveExpirationTime.ToDateTime() > DateTime.Now.AddDays(-7.0)))
			{
				string expirationText = _doesNotExpire;
				if (item.EffectiveExpirationTime != null)
				{
					if (item.IsExpired)
					{
						expirationText = Strings.Expired;
					}
					else
					{
						expirationText = item.EffectiveExpirationTime.ToDateTime().ToLocalTime().ToShortDateString() + " " + item.EffectiveExpirationTime.ToDateTime().ToLocalTime().ToLongTimeString();
					}
				}
				ListViewItem listViewItem = new ListViewItem(item.Text);
				// Image index 0 marks a standard license, 1 a borrow client and 2 a borrow server.
				// An expired license is switched to 3 further down, whatever its type.
				listViewItem.ImageIndex = 0;
				string typeText = Strings.StandardLicense;
				if (item.LicenseBorrowType == CmLicenseBorrowType.BorrowClient)
				{
					typeText = Strings.BorrowClient;
					listViewItem.ImageIndex = 1;
				}
				if (item.LicenseBorrowType == CmLicenseBorrowType.BorrowServer)
				{
					typeText = Strings.BorrowServer;
					listViewItem.ImageIndex = 2;
				}
				// The license object is read back from Tag by DisableForm and by both button
				// handlers.
				listViewItem.Tag = item;
				string serverText = Strings.Localhost;
				if (item.CmContainer.Server.IsRemote)
				{
					serverText = item.CmContainer.Server.IpAddress;
				}
				// Sub-items are added in the same order as the columns defined in
				// InitializeComponent, so reordering one requires reordering the other.
				listViewItem.SubItems.Add(serverText);
				listViewItem.SubItems.Add(item.CmContainer.ToString());
				listViewItem.SubItems.Add(expirationText);
				listViewItem.SubItems.Add(typeText);
				listViewItem.SubItems.Add(item.TotalLicenses.ToString());
				listViewItem.SubItems.Add(item.BorrowedLicenses.ToString());
				listViewItem.SubItems.Add(item.AvailableLicenses.ToString());
				listViewItem.SubItems.Add(item.UsedLicenses.ToString());
				listViewItem.SubItems.Add(item.Users);
				if (item.IsExpired)
				{
					listViewItem.ForeColor = SystemColors.GrayText;
					listViewItem.ImageIndex = 3;
				}
				if (!item.CmContainer.HasRequiredVersion)
				{
					// Italic marks a container lacking the required version; DisableForm never
					// enables borrowing for such a license.
					listViewItem.Font = new Font(listViewItem.Font, listViewItem.Font.Style | FontStyle.Italic);
				}
				_lvAvailableLicenses.Items.Add(listViewItem);
			}
			DisableForm(inAction: false);
		}

		/// <summary>
		/// With inAction false, both buttons start disabled. Borrow is enabled only for a
		/// borrow-server license with more than zero free licenses on a container of the required
		/// version. Return is enabled only for an unexpired borrow client. With zero selected
		/// items, or more than one, both buttons stay off.
		/// </summary>
		private void DisableForm(bool inAction)
		{
			if (inAction)
			{
				Cursor.Current = Cursors.WaitCursor;
				_btnBorrowLicense.Enabled = false;
				_btnReturnLicense.Enabled = false;
				_lvAvailableLicenses.Enabled = false;
				return;
			}
			Cursor.Current = Cursors.Default;
			_lvAvailableLicenses.Enabled = true;
			_btnBorrowLicense.Enabled = false;
			_btnReturnLicense.Enabled = false;
			if (_lvAvailableLicenses.SelectedItems.Count != 1)
			{
				return;
			}
			CmLicense cmLicense = (CmLicense)_lvAvailableLicenses.SelectedItems[0].Tag;
			if (cmLicense.LicenseBorrowType == CmLicenseBorrowType.BorrowServer && cmLicense.AvailableLicenses > 0 && cmLicense.CmContainer.HasRequiredVersion)
			{
				_btnBorrowLicense.Enabled = true;
			}
			if (cmLicense.LicenseBorrowType == CmLicenseBorrowType.BorrowClient)
			{
				if (!cmLicense.IsExpired)
				{
					_btnReturnLicense.Enabled = true;
				}
				else
				{
					_btnReturnLicense.Enabled = false;
				}
			}
		}

		private void OnLvAvailableLicensesSelectedIndexChanged(object sender, EventArgs e)
		{
			DisableForm(inAction: false);
		}

		private void OnBtnBorrowLicenseClick(object sender, EventArgs e)
		{
			if (_lvAvailableLicenses.SelectedItems.Count != 1)
			{
				APEnvironment.MessageService.Error(Strings.NoLicenseSelected, "BorrowNoLicenseSelected");
				return;
			}
			DisableForm(inAction: true);
			try
			{
				CmLicense cmLicense = (CmLicense)_lvAvailableLicenses.SelectedItems[0].Tag;
				BorrowManager borrowManager = new BorrowManager();
				// Offers only local containers matching BorrowClientIds, and limits the borrow
				// time to the license's MaxBorrowSeconds.
				BorrowOptionsDialog borrowOptionsDialog = new BorrowOptionsDialog(borrowManager.ListAllCmContainers(BorrowClientIds, includeRemoteServers: false, LicenseContainer), cmLicense.MaxBorrowSeconds);
				if (borrowOptionsDialog.ShowDialog(this) != DialogResult.OK)
				{
					DisableForm(inAction: false);
					return;
				}
				CmContainer choosenCmContainer = borrowOptionsDialog.GetChoosenCmContainer();
				uint borrowSeconds = borrowOptionsDialog.GetBorrowSeconds();
				// The chosen container and duration are read before the options dialog is
				// disposed.
				borrowOptionsDialog.Dispose();
				// If borrowing throws, the refresh and success message are skipped and the
				// exception text is shown instead.
				borrowManager.BorrowLicense(choosenCmContainer, cmLicense, borrowSeconds);
				RefreshLicenses();
				APEnvironment.MessageService.Information(Strings.LicenseSuccessfullyBorrowed, "BorrowSuccess");
			}
			catch (Exception ex)
			{
				APEnvironment.MessageService.Error(ex.Message, "BorrowLicenseError");
			}
			// Runs after both success and failure, so the controls are always unlocked again.
			DisableForm(inAction: false);
		}

		private void OnBtnReturnLicenseClick(object sender, EventArgs e)
		{
			if (_lvAvailableLicenses.SelectedItems.Count != 1)
			{
				APEnvironment.MessageService.Error(Strings.NoLicenseSelected, "ReturnNoLicenseSelected");
				return;
			}
			DisableForm(inAction: true);
			try
			{
				CmLicense cmLicense = (CmLicense)_lvAvailableLicenses.SelectedItems[0].Tag;
				BorrowManager borrowManager = new BorrowManager();
				// If returning throws, the list is not refreshed and the exception text is shown
				// instead.
				borrowManager.ReturnLicense(cmLicense);
				RefreshLicenses();
				APEnvironment.MessageService.Information(Strings.LicenseSuccessfullyReturned, "BorrowReturnSuccess");
			}
			catch (Exception ex)
			{
				APEnvironment.MessageService.Error(ex.Message, "ErrorReturnBorrow");
			}
			DisableForm(inAction: false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The close button is the form's cancel button, so it or Escape closes the dialog with
		/// DialogResult.Cancel. Text and layout come from the form's resources.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(LicenseManager.BorrowLicenseDialog));
			this._btnReturnLicense = new System.Windows.Forms.Button();
			this._btnBorrowLicense = new System.Windows.Forms.Button();
			this._lvAvailableLicenses = new System.Windows.Forms.ListView();
			this.chName = new System.Windows.Forms.ColumnHeader();
			this.chServer = new System.Windows.Forms.ColumnHeader();
			this.chCmContainer = new System.Windows.Forms.ColumnHeader();
			this.chExpirationTime = new System.Windows.Forms.ColumnHeader();
			this.chType = new System.Windows.Forms.ColumnHeader();
			this.chTotalLicenses = new System.Windows.Forms.ColumnHeader();
			this.chBorrowedLicenses = new System.Windows.Forms.ColumnHeader();
			this.chFreeLicenses = new System.Windows.Forms.ColumnHeader();
			this.chUsedLicenses = new System.Windows.Forms.ColumnHeader();
			this.label1 = new System.Windows.Forms.Label();
			this._btnClose = new System.Windows.Forms.Button();
			base.SuspendLayout();
			resources.ApplyResources(this._btnReturnLicense, "_btnReturnLicense");
			this._btnReturnLicense.Name = "_btnReturnLicense";
			this._btnReturnLicense.UseVisualStyleBackColor = true;
			this._btnReturnLicense.Click += new System.EventHandler(OnBtnReturnLicenseClick);
			resources.ApplyResources(this._btnBorrowLicense, "_btnBorrowLicense");
			this._btnBorrowLicense.Name = "_btnBorrowLicense";
			this._btnBorrowLicense.UseVisualStyleBackColor = true;
			this._btnBorrowLicense.Click += new System.EventHandler(OnBtnBorrowLicenseClick);
			resources.ApplyResources(this._lvAvailableLicenses, "_lvAvailableLicenses");
			this._lvAvailableLicenses.Columns.AddRange(new System.Windows.Forms.ColumnHeader[9] { this.chName, this.chServer, this.chCmContainer, this.chExpirationTime, this.chType, this.chTotalLicenses, this.chBorrowedLicenses, this.chFreeLicenses, this.chUsedLicenses });
			this._lvAvailableLicenses.FullRowSelect = true;
			this._lvAvailableLicenses.MultiSelect = false;
			this._lvAvailableLicenses.Name = "_lvAvailableLicenses";
			this._lvAvailableLicenses.UseCompatibleStateImageBehavior = false;
			this._lvAvailableLicenses.View = System.Windows.Forms.View.Details;
			this._lvAvailableLicenses.SelectedIndexChanged += new System.EventHandler(OnLvAvailableLicensesSelectedIndexChanged);
			resources.ApplyResources(this.chName, "chName");
			resources.ApplyResources(this.chServer, "chServer");
			resources.ApplyResources(this.chCmContainer, "chCmContainer");
			resources.ApplyResources(this.chExpirationTime, "chExpirationTime");
			resources.ApplyResources(this.chType, "chType");
			resources.ApplyResources(this.chTotalLicenses, "chTotalLicenses");
			resources.ApplyResources(this.chBorrowedLicenses, "chBorrowedLicenses");
			resources.ApplyResources(this.chFreeLicenses, "chFreeLicenses");
			resources.ApplyResources(this.chUsedLicenses, "chUsedLicenses");
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			resources.ApplyResources(this._btnClose, "_btnClose");
			this._btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._btnClose.Name = "_btnClose";
			this._btnClose.UseVisualStyleBackColor = true;
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.CancelButton = this._btnClose;
			base.Controls.Add(this._btnClose);
			base.Controls.Add(this._btnReturnLicense);
			base.Controls.Add(this._btnBorrowLicense);
			base.Controls.Add(this._lvAvailableLicenses);
			base.Controls.Add(this.label1);
			base.Name = "BorrowLicenseDialog";
			base.ShowIcon = false;
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
