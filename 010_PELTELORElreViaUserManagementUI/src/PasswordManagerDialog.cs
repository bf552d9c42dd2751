/*
 * Provides the user interface for a password manager reached through
 * APEnvironment.PasswordMgrOrNull. It includes read-only tree-table nodes for credential entries
 * with a sort comparer, a renderer that draws an icon button in a cell, and dialogs for entering
 * and for setting up a master password. PasswordManagerUIHelper attaches to a host login form and
 * fills its user name and password when exactly one stored user exists for the host's subject. It
 * also offers a context menu to use, save or import stored credentials, or to open the manager
 * dialog. Each menu action first runs SetupPasswordManager, and the master password it obtains is
 * cached in a static property shared by every helper instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.UserManagement;

namespace PELTELOR.ElreVia.UserManagementUI
{
	#region nodes

	/// <summary>
	/// Flat leaf node: it has no children, no parent and no editable columns, and its subject, user
	/// name and password are fixed by the constructor.
	/// </summary>
	internal class PasswordManagerEntryNode : Controls.Controls.ITreeTableNode
	{
		public PasswordManagerEntryNode(string subject, string userName, string password)
		{
			Subject = subject;
			UserName = userName;
			Password = password;
		}

		public string Subject { get; private set; }

		public string UserName { get; private set; }

		public string Password { get; private set; }

		/// <summary>
		/// Only this property can change after construction, and it switches column 2 between the
		/// real password and the asterisk mask.
		/// </summary>
		public bool Reveal { get; set; }

		public int ChildCount
		{
			get { return 0; }
		}

		public Controls.Controls.ITreeTableNode GetChild(int nIndex)
		{
			throw new ArgumentOutOfRangeException("nIndex");
		}

		public int GetIndex(Controls.Controls.ITreeTableNode node)
		{
			return -1;
		}

		/// <summary>
		/// Columns 0 to 2 yield subject, user name and password, and columns 3 and 4 yield empty
		/// strings; any other index throws.
		/// </summary>
		public object GetValue(int nColumnIndex)
		{
			switch (nColumnIndex)
			{
			case 0: return Subject;
			case 1: return UserName;
			// The constant named REVEALED_PASSWORD holds the asterisks, so it is shown when Reveal
			// is false.
			case 2: return Reveal ? Password : REVEALED_PASSWORD;
			case 3: return string.Empty;
			case 4: return string.Empty;
			default: throw new ArgumentOutOfRangeException("nColumnIndex");
			}
		}

		public bool HasChildren
		{
			get { return false; }
		}

		public bool IsEditable(int nColumnIndex)
		{
			return false;
		}

		public Controls.Controls.ITreeTableNode Parent
		{
			get { return null; }
		}

		public void SetValue(int nColumnIndex, object value)
		{
			throw new NotSupportedException("This node is read-only.");
		}

		/// <summary>
		/// Throws for any pair of indices, because the node never has children to swap.
		/// </summary>
		public void SwapChildren(int nIndex1, int nIndex2)
		{
			throw new ArgumentOutOfRangeException("nIndex1");
		}

		private static readonly string REVEALED_PASSWORD = "**********";
	}

	/// <summary>
	/// Orders by subject and then by user name, both compared ignoring case; for example ("plc",
	/// "Bob") against ("PLC", "alice") ties on subject and then sorts after, because "Bob" follows
	/// "alice".
	/// </summary>
	internal class PasswordManagerEntryNodeComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			// The casts throw InvalidCastException if a non-node object is compared.
			PasswordManagerEntryNode node1 = (PasswordManagerEntryNode)x;
			PasswordManagerEntryNode node2 = (PasswordManagerEntryNode)y;
			int result = string.Compare(node1.Subject, node2.Subject, true);
			if (result == 0)
			{
				result = string.Compare(node1.UserName, node2.UserName, true);
			}
			return result;
		}

		/// <summary>
		/// The comparer holds no state, so one shared instance serves all sorts.
		/// </summary>
		public static readonly PasswordManagerEntryNodeComparer Singleton = new PasswordManagerEntryNodeComparer();
	}

	#endregion

	#region button renderer

	/// <summary>
	/// Draws a flat push button with its icon centred inside a cell's text bounds; it offers no
	/// editing and no text.
	/// </summary>
	internal class ButtonRenderer : Controls.Controls.ITreeTableViewRenderer
	{
		public ButtonRenderer(Icon icon)
		{
			if (icon == null)
			{
				throw new ArgumentNullException("icon");
			}
			Icon = icon;
		}

		private Icon Icon { get; set; }

		public void DrawCell(Controls.Controls.TreeTableViewNode node, int nColumnIndex, Graphics g)
		{
			// Any exception during drawing is swallowed, so the cell simply stays as painted so
			// far.
			try
			{
				Rectangle rectButton = node.GetBounds(nColumnIndex, Controls.Controls.CellBoundsPortion.Text);
				// Insets the button by one pixel on each side; a 20x18 rectangle at (10,5) becomes
				// 18x16 at (11,6).
				rectButton.X += 1;
				rectButton.Y += 1;
				rectButton.Width -= 2;
				rectButton.Height -= 2;
				ControlPaint.DrawButton(g, rectButton, ButtonState.Flat);
				// Centres the icon with integer division; with the 18-pixel-wide button above and
				// a 16-pixel icon, x = 11 + 9 - 8 = 12.
				g.DrawIcon(Icon, rectButton.X + rectButton.Width / 2 - Icon.Width / 2, rectButton.Y + rectButton.Height / 2 - Icon.Height / 2);
			}
			catch
			{
			}
		}

		public Rectangle GetEditableArea(Controls.Controls.TreeTableViewNode node, int nColumnIndex, Graphics g)
		{
			return Rectangle.Empty;
		}

		public int GetPreferredWidth(Controls.Controls.TreeTableViewNode node, int nColumnIndex, Graphics g)
		{
			// The extra two pixels match the one-pixel inset on each side used in DrawCell.
			return Icon.Width + 2;
		}

		public string GetStringRepresentation(Controls.Controls.TreeTableViewNode node, int nColumnIndex)
		{
			return string.Empty;
		}
	}

	#endregion

	#region dialogs

	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_struct_project_protection_storage.htm")]
	public class PasswordManagerLoginDialog : Form
	{
		public PasswordManagerLoginDialog()
		{
			InitializeComponent();
		}

		public string MasterPassword
		{
			get { return _textBox.Text; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			UpdateControlStates();
		}

		private void UpdateControlStates()
		{
			// Runs on load and on every text change; OK stays disabled when no password manager
			// exists.
			_okButton.Enabled = APEnvironment.PasswordMgrOrNull != null && APEnvironment.PasswordMgrOrNull.CheckMasterPassword(_textBox.Text);
		}

		private void OnTextBoxTextChanged(object sender, EventArgs e)
		{
			UpdateControlStates();
		}

		/// <summary>
		/// After the user confirms with Yes, the stored passwords are cleared and the dialog closes
		/// with Cancel, so the caller treats the login as not done.
		/// </summary>
		private void OnForgotThePasswordButtonClick(object sender, EventArgs e)
		{
			if (APEnvironment.PasswordMgrOrNull != null)
			{
				if (APEnvironment.Engine.MessageService.Prompt(Strings.PromptClearPasswordManager, PromptChoice.YesNo, PromptResult.No) == PromptResult.Yes)
				{
					APEnvironment.PasswordMgrOrNull.Clear();
					DialogResult = DialogResult.Cancel;
					Close();
				}
			}
		}

		#region InitializeComponent

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(
					typeof(PasswordManagerLoginDialog)
				);
			this._textBox = new System.Windows.Forms.TextBox();
			this._okButton = new System.Windows.Forms.Button();
			this._cancelButton = new System.Windows.Forms.Button();
			this._forgotThePasswordButton = new System.Windows.Forms.Button();

			Label _label1 = new System.Windows.Forms.Label();
			Label _label2 = new System.Windows.Forms.Label();

			this.SuspendLayout();
			// 
			// _label1
			// 
			resources.ApplyResources(_label1, "label1");
			_label1.Name = "label1";
			// 
			// _label2
			// 
			resources.ApplyResources(_label2, "label2");
			_label2.Name = "label2";
			// 
			// _textBox
			// 
			resources.ApplyResources(this._textBox, "_textBox");
			this._textBox.Name = "_textBox";
			this._textBox.TextChanged += new System.EventHandler(this.OnTextBoxTextChanged);
			// 
			// _okButton
			// 
			this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			// 
			// _cancelButton
			// 
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			// 
			// _forgotThePasswordButton
			// 
			resources.ApplyResources(this._forgotThePasswordButton, "_forgotThePasswordButton");
			this._forgotThePasswordButton.Name = "_forgotThePasswordButton";
			this._forgotThePasswordButton.UseVisualStyleBackColor = true;
			this._forgotThePasswordButton.Click += new System.EventHandler(this.OnForgotThePasswordButtonClick);

			// 
			// PasswordManagerLoginDialog
			// 
			this.AcceptButton = this._okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this._forgotThePasswordButton);
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(_label2);
			this.Controls.Add(this._textBox);
			this.Controls.Add(_label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PasswordManagerLoginDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TextBox _textBox;
		private System.Windows.Forms.Button _okButton;
		private System.Windows.Forms.Button _cancelButton;
		private System.Windows.Forms.Button _forgotThePasswordButton;

		#endregion
	}

	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_logon_via_user_account.htm")]
	public class PasswordManagerSetupDialog : Form
	{
		public PasswordManagerSetupDialog()
		{
			InitializeComponent();
		}

		public string MasterPassword { get; private set; }

		/// <summary>
		/// The OK button already carries DialogResult.OK, so setting None keeps the dialog open
		/// after a validation error.
		/// </summary>
		private void OnOkButtonClick(object sender, EventArgs e)
		{
			// MasterPassword stays null unless the text is non-empty and both boxes match.
			MasterPassword = null;
			if (_masterPasswordTextBox.Text.Length == 0)
			{
				APEnvironment.Engine.MessageService.Error(Strings.PasswordMgr_MasterPasswordRequired);
				DialogResult = DialogResult.None;
			}
			else if (_masterPasswordTextBox.Text != _confirmMasterPasswordTextBox.Text)
			{
				APEnvironment.Engine.MessageService.Error(Strings.PasswordMismatch);
				DialogResult = DialogResult.None;
			}
			else
			{
				MasterPassword = _masterPasswordTextBox.Text;
				DialogResult = DialogResult.OK;
			}
		}

		#region InitializeComponent

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(typeof(PasswordManagerSetupDialog));
			this._masterPasswordTextBox = new System.Windows.Forms.TextBox();
			this._confirmMasterPasswordTextBox = new System.Windows.Forms.TextBox();
			this._cancelButton = new System.Windows.Forms.Button();
			this._okButton = new System.Windows.Forms.Button();

			Label _label1 = new System.Windows.Forms.Label();
			Label _label2 = new System.Windows.Forms.Label();
			Label _label3 = new System.Windows.Forms.Label();
			Label _label4 = new System.Windows.Forms.Label();

			this.SuspendLayout();
			// 
			// _label1
			// 
			resources.ApplyResources(_label1, "label1");
			_label1.Name = "label1";
			// 
			// _label2
			// 
			resources.ApplyResources(_label2, "label2");
			_label2.Name = "label2";
			// 
			// _label3
			// 
			resources.ApplyResources(_label3, "label3");
			_label3.Name = "label3";
			// 
			// _label4
			// 
			resources.ApplyResources(_label4, "label4");
			_label4.Name = "label4";
			// 
			// _masterPasswordTextBox
			// 
			resources.ApplyResources(this._masterPasswordTextBox, "_masterPasswordTextBox");
			this._masterPasswordTextBox.Name = "_masterPasswordTextBox";
			// 
			// _confirmMasterPasswordTextBox
			// 
			resources.ApplyResources(this._confirmMasterPasswordTextBox, "_confirmMasterPasswordTextBox");
			this._confirmMasterPasswordTextBox.Name = "_confirmMasterPasswordTextBox";
			// 
			// _cancelButton
			// 
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			// 
			// _okButton
			// 
			this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new System.EventHandler(this.OnOkButtonClick);

			// 
			// PasswordManagerSetupDialog
			// 
			this.AcceptButton = this._okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(_label4);
			this.Controls.Add(this._confirmMasterPasswordTextBox);
			this.Controls.Add(_label3);
			this.Controls.Add(this._masterPasswordTextBox);
			this.Controls.Add(_label2);
			this.Controls.Add(_label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PasswordManagerSetupDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TextBox _masterPasswordTextBox;
		private System.Windows.Forms.TextBox _confirmMasterPasswordTextBox;
		private System.Windows.Forms.Button _cancelButton;
		private System.Windows.Forms.Button _okButton;

		#endregion
	}

	#endregion

	#region ui helper

	/// <summary>
	/// Wires the password manager button of an IPasswordManagerHost and pre-fills credentials when
	/// the stored data allows it.
	/// </summary>
	internal class PasswordManagerUIHelper
	{
		public PasswordManagerUIHelper(IPasswordManagerHost host)
		{
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}

			Host = host;
			// The button appears only when a manager exists and the host has a subject.
			Host.PasswordManagerButton.Visible = APEnvironment.PasswordMgrOrNull != null && Host.Subject != null;
			Host.PasswordManagerButton.Click += OnPasswordManagerButtonClick;
			// Because && binds tighter than ||, this reads as (cached master password still valid)
			// or (manager exists and passwords are instance-provided).
			if (MasterPassword != null && APEnvironment.PasswordMgrOrNull != null && APEnvironment.PasswordMgrOrNull.CheckMasterPassword(MasterPassword) || APEnvironment.PasswordMgrOrNull != null && APEnvironment.PasswordMgrOrNull.IsPasswordInstanceProvided())
			{
				// Counts the subject's users and keeps the last one seen, so fields are filled
				// only when exactly one user exists.
				int i = 0;
				string sUserName = null;
				foreach (string sUser in APEnvironment.PasswordMgrOrNull.GetUsers(Host.Subject))
				{
					i++;
					sUserName = sUser;
				}
				// if there is a unique user name, put it into the dialog
				if (i == 1)
				{
					Host.UserNameTextBox.Text = sUserName;
					if (APEnvironment.PasswordMgrOrNull.IsPasswordInstanceProvided())
					{
						Host.PasswordTextBox.Text = APEnvironment.PasswordMgrOrNull.GetPasswordInstanceProvided(Host.Subject, sUserName);
					}
					else
					{
						Host.PasswordTextBox.Text = APEnvironment.PasswordMgrOrNull.GetPassword(Host.Subject, sUserName, MasterPassword);
					}
				}
			}
		}

		private IPasswordManagerHost Host { get; set; }

		/// <summary>
		/// Static, so a master password entered once is reused by later helpers without prompting
		/// again.
		/// </summary>
		private static string MasterPassword { get; set; }

		private void OnPasswordManagerButtonClick(object sender, EventArgs e)
		{
			// Builds the menu fresh on each click, so it reflects the stored data at that moment.
			ContextMenuStrip menu = new ContextMenuStrip();

			// insert items to use stored credentials
			if (APEnvironment.PasswordMgrOrNull != null)
			{
				foreach (string sUser in APEnvironment.PasswordMgrOrNull.GetUsers(Host.Subject))
				{
					ToolStripMenuItem item = new ToolStripMenuItem(
						string.Format(Strings.PasswordMgr_UseCredentials, sUser),
						null,
						new EventHandler(OnUseCredentialsClick)
					);
					item.Tag = sUser;
					menu.Items.Add(item);
				}
			}
			// With two or more items, a separator splits the user items from the fixed items; with
			// one user item, no separator is added.
			if (menu.Items.Count > 1)
			{
				menu.Items.Add(new ToolStripSeparator());
			}

			// add items to manage credentials
			ToolStripMenuItem saveCredentialsItem = new ToolStripMenuItem(
				Strings.PasswordMgr_SaveCredentials,
				null,
				new EventHandler(OnSaveCredentialsClick)
			);
			menu.Items.Add(saveCredentialsItem);
			ToolStripMenuItem openPasswordMgrItem = new ToolStripMenuItem(
				Strings.PasswordMgr_OpenPasswordMgr,
				null,
				new EventHandler(OnOpenPasswordMgrClick)
			);
			menu.Items.Add(openPasswordMgrItem);

			// insert items to import stored credentials
			bool bSeparator = false;
			// Offers an import item for each subject that Common.GetSubjectParts accepts and that
			// has at least one user, with a single separator before the first one.
			foreach (string sSubject in APEnvironment.PasswordMgrOrNull.GetSubjects())
			{
				string sSubSystemIdentifier;
				string sCategoryIdentifier;
				string sPurpose;
				if (Common.GetSubjectParts(sSubject, out sSubSystemIdentifier, out sCategoryIdentifier, out sPurpose))
				{
					bool bImportCredentials = false;
					// The loop only tests whether the subject has any user at all.
					foreach (string sUser in APEnvironment.PasswordMgrOrNull.GetUsers(sSubject))
					{
						bImportCredentials = true;
						break;
					}
					if (bImportCredentials)
					{
						if (!bSeparator)
						{
							menu.Items.Add(new ToolStripSeparator());
							bSeparator = true;
						}
						ToolStripMenuItem item = new ToolStripMenuItem(
							string.Format(Strings.ImportStoredCredentials_0, sSubject),
							null,
							new EventHandler(OnImportCredentialsClick)
						);
						item.Tag = sSubject;
						menu.Items.Add(item);
					}
				}
			}

			// Opens the menu just below the button, one pixel under its bottom edge.
			menu.Show(Host.PasswordManagerButton, 0, Host.PasswordManagerButton.Height + 1);
		}

		/// <summary>
		/// The Tag holds the user name; on success this fills the host fields and closes the host
		/// dialog with OK, while a null password leaves everything unchanged.
		/// </summary>
		private void OnUseCredentialsClick(object sender, EventArgs e)
		{
			if (APEnvironment.PasswordMgrOrNull == null || ! SetupPasswordManager())
			{
				return;
			}

			ToolStripMenuItem item = sender as ToolStripMenuItem;
			string sUserName = item != null ? item.Tag as string : null;
			if (sUserName == null)
			{
				return;
			}

			string sPassword = null;
			// Instance-provided passwords are used only when no master password is cached.
			if (MasterPassword == null && APEnvironment.PasswordMgrOrNull.IsPasswordInstanceProvided())
			{
				sPassword = APEnvironment.PasswordMgrOrNull.GetPasswordInstanceProvided(Host.Subject, sUserName);
			}
			else
			{
				sPassword = APEnvironment.PasswordMgrOrNull.GetPassword(Host.Subject, sUserName, MasterPassword);
			}
			if (sPassword == null)
			{
				return;
			}

			Host.UserNameTextBox.Text = sUserName;
			Host.PasswordTextBox.Text = sPassword;
			Host.Dialog.DialogResult = DialogResult.OK;
			Host.Dialog.Close();
		}

		/// <summary>
		/// Stores the host's current user name and password under the host's subject, after the
		/// same setup step; an empty user name is rejected with an error.
		/// </summary>
		private void OnSaveCredentialsClick(object sender, EventArgs e)
		{
			if (APEnvironment.PasswordMgrOrNull == null || ! SetupPasswordManager())
			{
				return;
			}

			if (Host.UserNameTextBox.Text.Length == 0)
			{
				APEnvironment.MessageService.Error(Strings.LoginNameRequired, "LoginNameRequired");
				return;
			}

			if (MasterPassword == null && APEnvironment.PasswordMgrOrNull.IsPasswordInstanceProvided())
			{
				APEnvironment.PasswordMgrOrNull.SetPasswordInstanceProvided(Host.Subject, Host.UserNameTextBox.Text, Host.PasswordTextBox.Text);
				return;
			}

			APEnvironment.PasswordMgrOrNull.SetPassword(Host.Subject, Host.UserNameTextBox.Text, Host.PasswordTextBox.Text, MasterPassword);
		}

		/// <summary>
		/// Copies every user and password from the chosen subject into the host's subject, using
		/// whichever storage mode SetupPasswordManager settled on.
		/// </summary>
		private void OnImportCredentialsClick(object sender, EventArgs e)
		{
			if (APEnvironment.PasswordMgrOrNull == null || ! SetupPasswordManager())
			{
				return;
			}

			ToolStripMenuItem item = sender as ToolStripMenuItem;
			string sExportSubject = item != null ? item.Tag as string : null;
			if (sExportSubject == null)
			{
				return;
			}

			if (MasterPassword == null && APEnvironment.PasswordMgrOrNull.IsPasswordInstanceProvided())
			{
				foreach (string sUserName in APEnvironment.PasswordMgrOrNull.GetUsers(sExportSubject))
				{
					string sPassword = APEnvironment.PasswordMgrOrNull.GetPasswordInstanceProvided(sExportSubject, sUserName);
					APEnvironment.PasswordMgrOrNull.SetPasswordInstanceProvided(Host.Subject, sUserName, sPassword);
				}
				return;
			}

			foreach (string sUserName in APEnvironment.PasswordMgrOrNull.GetUsers(sExportSubject))
			{
				string sPassword = APEnvironment.PasswordMgrOrNull.GetPassword(sExportSubject, sUserName, MasterPassword);
				APEnvironment.PasswordMgrOrNull.SetPassword(Host.Subject, sUserName, sPassword, MasterPassword);
			}
		}

		/// <summary>
		/// Opens the full manager dialog with the cached master password, which may be null in
		/// instance-provided mode.
		/// </summary>
		private void OnOpenPasswordMgrClick(object sender, EventArgs e)
		{
			if (! SetupPasswordManager())
			{
				return;
			}

			PasswordManagerDialog dialog = new PasswordManagerDialog();
			dialog.Initialize(MasterPassword);
			dialog.ShowDialog(Host.Dialog);
		}


		/// <summary>
		/// Returns true when the store can be used, checking in order: a cached password that still
		/// passes, instance-provided mode (clears the cache), setup when the empty string passes
		/// the check, and otherwise the login dialog.
		/// </summary>
		private bool SetupPasswordManager()
		{
			if (APEnvironment.PasswordMgrOrNull == null)
			{
				return false;
			}
			// if there is a master password that complies with the password manager, leave
			if (MasterPassword != null && APEnvironment.PasswordMgrOrNull.CheckMasterPassword(MasterPassword))
			{
				return true;
			}
			// if there are passwords that do not use the master password, leave
			if (APEnvironment.PasswordMgrOrNull.IsPasswordInstanceProvided())
			{
				MasterPassword = null;
				return true;
			}
			// if there is no master password, prompt to setup
			if (APEnvironment.PasswordMgrOrNull.CheckMasterPassword(string.Empty))
			{
				PasswordManagerSetupDialog dialog = new PasswordManagerSetupDialog();
				if (dialog.ShowDialog(Host.Dialog) == DialogResult.OK)
				{
					MasterPassword = dialog.MasterPassword;
					// Replaces the empty master password with the new one, so later checks no
					// longer take this branch.
					APEnvironment.PasswordMgrOrNull.ChangeMasterPassword(string.Empty, MasterPassword);
					return true;
				}
				return false;
			}
			// if there is a master password, prompt to enter
			PasswordManagerLoginDialog loginDialog = new PasswordManagerLoginDialog();
			if (loginDialog.ShowDialog(Host.Dialog) == DialogResult.OK)
			{
				MasterPassword = loginDialog.MasterPassword;
				return true;
			}
			return false;
		}
	}

	#endregion
}
