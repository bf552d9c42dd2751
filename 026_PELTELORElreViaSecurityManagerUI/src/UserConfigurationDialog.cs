/*
 * Collects a user name, a new password with its confirmation, optionally the old password, two
 * password-change flags and a default group, for adding or editing a user. After construction the
 * caller must run Initialize, which sets visibility and enablement from the parameter object, puts
 * a strength control into the panel and fills the group list. Only then does it mark the dialog
 * initialized and subscribe to group changes. Edits to the name, password, confirmation or group
 * rerun ActivateOkAfterCheckOfDialogInputs, which enables OK and shows either the active policy or
 * the list of violations. The caller reads the results back through the internal properties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Online; 
using ELREVIA.SecurityWin;


namespace PELTELOR.ElreVia.SecurityManager.UI
{
	/// <summary>
	/// Dialog for adding or editing a user.
	/// </summary>
	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_edt_device_users_and_groups.htm")]
	public class UserConfigurationDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox _nameTextBox;
		private System.Windows.Forms.Button _cancelButton;
		private System.Windows.Forms.Button _okButton;
		private System.Windows.Forms.TextBox _passwordTextBox;

		/// <summary>
		/// After Initialize this panel holds at most one child, the strength control, which the
		/// input check reads back from index 0.
		/// </summary>
		private System.Windows.Forms.Panel _panPasswordStrength;
		private System.Windows.Forms.Label _passwordStrengthLabel;
		private System.Windows.Forms.Label _confirmPasswordLabel;
		private System.Windows.Forms.TextBox _confirmPasswordTextBox;
		private System.Windows.Forms.ComboBox _comboGroup;
		private System.Windows.Forms.CheckBox _cbPwdCanBeChanged;
		private System.Windows.Forms.CheckBox _cbPwdMustBeChanged;
		private System.Windows.Forms.Label _lbDefaultGroup;
		private System.Windows.Forms.TextBox _oldPasswordTextBox;
		private System.Windows.Forms.Label _labelOldPW;
		private System.Windows.Forms.CheckBox _cbKeepPassword;
		private System.Windows.Forms.PictureBox _pictureEye;
		private System.Windows.Forms.Label labelInfoActivePasswordPolicyViolation;
		private System.Windows.Forms.TextBox infoActivePasswordPolicyViolation;
		private System.Windows.Forms.PictureBox _picturePasswordInfo;

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components;
		private bool _bNameEditable = true;
		/// <summary>
		/// Stays false until Initialize finishes, so the checkbox handlers ignore the Checked
		/// values that Initialize sets and do not overwrite the enablement it computed.
		/// </summary>
		private bool _bInitialized;
		/// <summary>
		/// When false, the OK click also accepts an empty or unconfirmed password.
		/// </summary>
		private bool _mustEnterPassword = true;
		/// <summary>
		/// Captures the designer-supplied password text, so Password can report an untouched box as
		/// an empty string.
		/// </summary>
		private string _stInitialPasswordText;
		private IRuntimePasswordPolicy _runtimePasswordPolicy;

		/// <summary>
		/// Placeholder entry that is added only when there is more than one group; while it is
		/// selected in a visible combo, OK stays disabled.
		/// </summary>
		private string _defaultGroupSelectionText = Resources.OnlineUser_SelectDefaultGroup;
		private readonly Color _colorInfo = SystemColors.ControlDark;
		private readonly Color _colorWarning = Color.Red;
		/// <summary>
		/// Static, so the bitmaps are created once and shared by every dialog instance.
		/// </summary>
		private static readonly Image _imageWarning = Resources.PasswordCheckAttention.ToBitmap();
		private static readonly Image _imageEye = Resources.Eye.ToBitmap();
		private static readonly Image _imageEyeOff = Resources.EyeOff.ToBitmap();


		public UserConfigurationDialog()
		{
			InitializeComponent();
			_stInitialPasswordText = _passwordTextBox.Text;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Critical Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "This method is quite old and has just been improved for its many parameters, Cognitive Complexity can be improved on future issues.")]
		internal void Initialize(Core.Security.X509UiServiceUserConfigurationDialogParameters dlgParams)
		{
			// May be null; the policy text then falls back to a resource message and the policy
			// conformance check is skipped.
			_runtimePasswordPolicy = dlgParams.RuntimePasswordPolicy;

			this.infoActivePasswordPolicyViolation.ForeColor = _colorInfo;

			if (null != _runtimePasswordPolicy)
			{
				this.infoActivePasswordPolicyViolation.Text = (_runtimePasswordPolicy.GetFormattedPasswordPolicy(false) ?? String.Empty).Trim();
			}
			else
			{
				this.infoActivePasswordPolicyViolation.Text = Resources.InfoPasswordPolicyNotAvailable;
			}

			// Clearing the panel first means a repeated Initialize still leaves exactly one
			// strength control at index 0.
			if (null != APEnvironment.PasswordPolicyUIControlFactory)
			{
				//remove possibly existing controls
				while ((null != _panPasswordStrength.Controls) && (_panPasswordStrength.Controls.Count > 0))
				{
					_panPasswordStrength.Controls.Remove(_panPasswordStrength.Controls[0]);
				}

				IPasswordPolicyUIControl ctrl = APEnvironment.PasswordPolicyUIControlFactory.Create();
				_panPasswordStrength.Controls.Add(ctrl.Control);
				// Evaluates the new control once with an empty string before any input arrives.
				ctrl.IsValidPasswordAndUpdateControl(String.Empty);

			}

			Text = dlgParams.Caption;
			_nameTextBox.Text = dlgParams.ExistingUsername;
			_bNameEditable = dlgParams.IsAddingNewUser;
			_nameTextBox.ReadOnly = !_bNameEditable;
			_nameTextBox.Enabled = _bNameEditable;
			// Kept disabled until the final check at the end of this method decides.
			_okButton.Enabled = false;

			_cbPwdCanBeChanged.Checked = dlgParams.UserCanChangePassword;
			_cbPwdMustBeChanged.Checked = dlgParams.UserMustChangePassword;

			// The old password is shown only when it is both required and a password must be
			// entered.
			_oldPasswordTextBox.Visible = dlgParams.RequiresOldPassword && dlgParams.UserMustEnterPassword;
			_oldPasswordTextBox.Enabled = dlgParams.RequiresOldPassword && dlgParams.UserMustEnterPassword;
			_labelOldPW.Visible = dlgParams.RequiresOldPassword && dlgParams.UserMustEnterPassword;

			_mustEnterPassword = dlgParams.UserMustEnterPassword;
			// Keeping the current password is offered only when entering a password is optional.
			_cbKeepPassword.Visible = !dlgParams.UserMustEnterPassword;
			_cbKeepPassword.Enabled = !dlgParams.UserMustEnterPassword;

			// Editing an existing user hides group selection; the flags can change only with
			// UserCanChangeFlags, and must-change additionally needs UserCanChangePassword.
			if (!dlgParams.IsAddingNewUser)
			{
				if (dlgParams.RequiresOldPassword)
				{
					_oldPasswordTextBox.Focus();
				}
				else
				{
					_passwordTextBox.Focus();
				}
				_lbDefaultGroup.Visible = false;
				_comboGroup.Visible = false;
				_comboGroup.Enabled = false;

				_cbPwdCanBeChanged.Enabled = dlgParams.UserCanChangeFlags;
				_cbPwdMustBeChanged.Enabled = dlgParams.UserCanChangeFlags && dlgParams.UserCanChangePassword;
			}
			else
			{
				_cbPwdMustBeChanged.Enabled = dlgParams.UserCanChangePassword;
				if (!dlgParams.UserCanChangePassword)
				{
					_cbPwdMustBeChanged.Checked = false;
				}
			}

			// Example: groups {A, B} give items placeholder, A, B with the placeholder selected,
			// so OK waits for a real choice; {A} alone gives no placeholder, IndexOf returns -1
			// and A at index 0 is selected.
			if (dlgParams.Groups != null && dlgParams.Groups.Length > 0)
			{
				_comboGroup.Enabled = true;
				if (dlgParams.Groups.Length > 1)
					_comboGroup.Items.Add(_defaultGroupSelectionText);
				_comboGroup.Items.AddRange(dlgParams.Groups);
				int defaultIndex = _comboGroup.Items.IndexOf(_defaultGroupSelectionText);
				if (defaultIndex != -1)
					_comboGroup.SelectedIndex = defaultIndex;
				else
					_comboGroup.SelectedIndex = 0;
			}
			else
			{
				// With no groups a disabled "-" entry is shown, so SelectedGroup returns null.
				_comboGroup.Items.Add("-");
				_comboGroup.Enabled = false;
			}
			// Subscribed only after the items and selection are set, so filling the list does not
			// trigger the check; OnHandleDestroyed removes it.
			_comboGroup.SelectedIndexChanged+=new EventHandler(_comboGroup_SelectedIndexChanged);

			_bInitialized = true;

			_okButton.Enabled = this.ActivateOkAfterCheckOfDialogInputs();
		}


		protected override void OnHandleDestroyed(EventArgs e)
		{
			base.OnHandleDestroyed(e);

			_comboGroup.SelectedIndexChanged-=new EventHandler(_comboGroup_SelectedIndexChanged);
		}

		internal string UserName
		{
			get
			{
				// Leading and trailing spaces are removed from the returned name.
				return(_nameTextBox.Text.Trim());
			}
		}

		internal string Password
		{
			get
			{
				// An unchanged box yields "" rather than the initial designer text.
				if (_passwordTextBox.Text != _stInitialPasswordText)
				{
					return _passwordTextBox.Text;
				}
				else
				{
					return "";
				}
			}
		}

		internal string OldPassword
		{
			get
			{
				return _oldPasswordTextBox.Text;
			}
		}

		internal bool KeepPassword
		{
			get
			{
				return _cbKeepPassword.Checked;
			}
		}

		internal bool UserCanChangePwd
		{
			get
			{
				return _cbPwdCanBeChanged.Checked;
			}
		}

		internal bool UserMustChangePwd
		{
			get
			{
				return _cbPwdMustBeChanged.Checked;
			}
		}

		internal string SelectedGroup
		{
			get
			{
				// Returns null when the combo is disabled or empty; it can return the placeholder
				// text itself.
				if(_comboGroup.Enabled && _comboGroup.SelectedItem != null)
				{
					return(_comboGroup.SelectedItem.ToString());
				}
				else
				{
					return(null);
				}
			}
		}

		/// <summary>
		/// The &amp;&amp; short-circuits, so a name containing a comma or semicolon disables OK
		/// without rerunning the check or refreshing the violation text.
		/// </summary>
		private void _nameTextBox_TextChanged(object sender, System.EventArgs e)
		{
			//kein Semikolon oder Komma im Namen zullassen. Paar/Pair Strings in der Editor Datenbank zu schreiben.
			_okButton.Enabled = ( 
				(!_nameTextBox.Text.Contains(",")) &&
				(!_nameTextBox.Text.Contains(";")) &&
				(ActivateOkAfterCheckOfDialogInputs())
				);
		}

		private void _passwordTextBox_TextChanged(object sender, System.EventArgs e)
		{
			_okButton.Enabled = ActivateOkAfterCheckOfDialogInputs();
		}

		private void _confirmPasswordTextBox_TextChanged(object sender, System.EventArgs e)
		{
			_okButton.Enabled = ActivateOkAfterCheckOfDialogInputs();
		}

		/// <summary>
		/// wenn man in die nächste password box geht, dann clipboard leeren, falls es sich um string handelt
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _confirmPasswordTextBox_Enter(object sender, System.EventArgs e)
		{
			// Any clipboard exception is swallowed, so entering the confirmation box never fails
			// because of the clipboard.
			try { 
				string stDataOnClipboard =  Clipboard.GetData(DataFormats.StringFormat) as string;
				if ( 
						(null != stDataOnClipboard) && 
						(stDataOnClipboard == _passwordTextBox.Text) //ist das Passwort auf der Zwischenablage, dann leeren
					)
				{
					Clipboard.Clear();
				}
			}
			catch
			{
				//do not handle it
			}
		}
		/// <summary>
		/// The designer gives this button DialogResult.OK, so setting None here is what keeps the
		/// dialog open on a rejected click.
		/// </summary>
		private void _okButton_Click(object sender, System.EventArgs e)
		{
			//kein Semikolon oder Komma im Namen zullassen. Paar/Pair Strings in der Editor Datenbank zu schreiben.
			if (_nameTextBox.Text.Contains(",") || _nameTextBox.Text.Contains(";"))
			{
				APEnvironment.MessageService.Warning(Resources.Warning_InvalidCharacterInUsername, "InvalidCharactersInUsername", null);
				this.DialogResult = DialogResult.None;
				this._okButton.Enabled = false;
				return;
			}

			// A mismatch or empty password blocks closing only when a password is required;
			// otherwise, for example with keep password checked, empty fields are accepted.
			if ((_passwordTextBox.Text != _confirmPasswordTextBox.Text) || (_passwordTextBox.Text == string.Empty))
			{
				if (_mustEnterPassword)
				{
					this.DialogResult = DialogResult.None;
					return;
				}
			}

			this.DialogResult = DialogResult.OK;
		}

		private void _cbPwdCanBeChanged_CheckedChanged(object sender, System.EventArgs e)
		{
		
			if (!_bInitialized)
				return;
		
			// Must-change can be set only while can-change is checked; unchecking can-change also
			// clears must-change.
			_cbPwdMustBeChanged.Enabled = _cbPwdCanBeChanged.Checked;
			if (!_cbPwdCanBeChanged.Checked)
			{
				_cbPwdMustBeChanged.Checked = false;
			}
		}

		private void _cbKeepPassword_CheckedChanged(object sender, System.EventArgs e)
		{
			
			if (!_bInitialized)
				return;

			// With keep password checked, OK is enabled without any password check as long as the
			// placeholder is not selected; a disabled combo gives null, which also passes.
			_passwordTextBox.Enabled = !_cbKeepPassword.Checked;
			_confirmPasswordTextBox.Enabled = !_cbKeepPassword.Checked;

			if (_cbKeepPassword.Checked && this.SelectedGroup != this._defaultGroupSelectionText)
			{
				_okButton.Enabled = true;
			}
			else
			{
				_okButton.Enabled = ActivateOkAfterCheckOfDialogInputs();
			}
		}

		private void _comboGroup_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			_okButton.Enabled = ActivateOkAfterCheckOfDialogInputs();
		}

		private bool ActivateOkAfterCheckOfDialogInputs()
		{
			
			// bNoneSyntacticalInvalid becomes true as soon as any check fails, and the method
			// returns its negation. The strength control added in Initialize is read from index 0,
			// and if that child is not an IPasswordPolicyUIControl, the result counts as invalid.
			// When the panel is empty, no strength check applies.
			bool bHasStrengthControl = (this._panPasswordStrength.Controls.Count > 0);
			IPasswordPolicyUIControl ctrl = bHasStrengthControl ? (this._panPasswordStrength.Controls[0] as IPasswordPolicyUIControl) : null;
			bool bNoneSyntacticalInvalid = bHasStrengthControl && ( 
				(null == ctrl) || 
				!ctrl.IsValidPasswordAndUpdateControl(this._passwordTextBox.Text)
				);

			// The policy text starts as the not-available message and is replaced by the formatted
			// policy when a runtime policy exists.
			string stPasswordPolicyViolationInfo = String.Empty;
			string stPolicy = Resources.InfoPasswordPolicyNotAvailable;

			// A password of only whitespace counts as empty; the message is added here, but the
			// flag is set further down.
			if (0 >= _passwordTextBox.Text.Trim().Length)
			{
				stPasswordPolicyViolationInfo += Environment.NewLine + Resources.InfoImplicitRuleNotEmpty;
			}

			if (_passwordTextBox.Text.Contains(" "))
			{
				stPasswordPolicyViolationInfo += Environment.NewLine + Resources.InfoImplicitRuleNoSpaces;
			}

			bool bPasswordWillBeChangedAndMustDifferIsInvalid = false;
			// Only a non-empty password equal to the old password text fails; when the old
			// password box is hidden and empty, this never triggers.
			if (
				!String.IsNullOrEmpty(this._passwordTextBox.Text) &&
				(this._passwordTextBox.Text == this._oldPasswordTextBox.Text)
				)
			{
				stPasswordPolicyViolationInfo += Environment.NewLine + Resources.InfoImplicitRuleMustDifferFromPrevious;
				bPasswordWillBeChangedAndMustDifferIsInvalid = true;
			}

			bNoneSyntacticalInvalid = bNoneSyntacticalInvalid ||
				_passwordTextBox.Text.Contains(" ") ||
				bPasswordWillBeChangedAndMustDifferIsInvalid;


			if (null != _runtimePasswordPolicy)
			{
				string violationInfo;
				int minLengthOut, minUppercaseCharsOut;
				// The non-short-circuit | makes the policy check run even when the input is
				// already invalid, so violationInfo is always filled for display.
				bNoneSyntacticalInvalid = bNoneSyntacticalInvalid |
					!_runtimePasswordPolicy.IsPasswordConformToPolicy(
						_passwordTextBox.Text, _nameTextBox.Text, 
						out violationInfo, out minLengthOut, out minUppercaseCharsOut);

				// Appended without a newline prefix; the later Trim removes the leading newline
				// that the other messages start with.
				stPasswordPolicyViolationInfo += violationInfo;
				stPolicy = _runtimePasswordPolicy.GetFormattedPasswordPolicy(false) ?? String.Empty;
			}

			if (_passwordTextBox.Text != _confirmPasswordTextBox.Text)
			{
				stPasswordPolicyViolationInfo += Environment.NewLine + Resources.InfoPasswordsDonotMatch;
			}

			bNoneSyntacticalInvalid = bNoneSyntacticalInvalid ||
				0 >= _passwordTextBox.Text.Trim().Length ||
				(_passwordTextBox.Text != _confirmPasswordTextBox.Text);


			// Example: an empty password with confirmation "x" yields the not-empty and mismatch
			// messages on two lines, shown in red with the warning icon instead of the policy
			// text.
			stPasswordPolicyViolationInfo = stPasswordPolicyViolationInfo.Trim();
			// ReadOnly is lifted while the text is written and restored afterwards.
			infoActivePasswordPolicyViolation.ReadOnly = false;
			infoActivePasswordPolicyViolation.Text = stPolicy.Trim();
			infoActivePasswordPolicyViolation.ForeColor = _colorInfo;
			_picturePasswordInfo.Image = null;

			if (bNoneSyntacticalInvalid)
			{
				infoActivePasswordPolicyViolation.Text = stPasswordPolicyViolationInfo;
				infoActivePasswordPolicyViolation.ForeColor = _colorWarning;
				_picturePasswordInfo.Image = _imageWarning;
			}
			infoActivePasswordPolicyViolation.ReadOnly = true;

			// An empty or blank name disables OK but adds no message, because the display has
			// already been updated.
			bNoneSyntacticalInvalid = bNoneSyntacticalInvalid || String.IsNullOrEmpty((this._nameTextBox.Text ?? String.Empty).Trim());

			// The placeholder group matters only when the combo is visible; in edit mode it is
			// hidden.
			if(_comboGroup.Visible)
			{
				return !bNoneSyntacticalInvalid && !(this.SelectedGroup == this._defaultGroupSelectionText);
			}
			else
			{
				return !bNoneSyntacticalInvalid;
			}
		}

		private void _pictureEye_MouseDown(object sender, MouseEventArgs e)
		{
			// Shows the password in plain text while the mouse button is held; PasswordChar '\0'
			// removes any mask, and MouseUp restores the system mask. The confirmation box stays
			// masked.
			_pictureEye.Image = _imageEyeOff;
			_passwordTextBox.UseSystemPasswordChar = false;
			_passwordTextBox.PasswordChar = '\0';
		}

		private void _pictureEye_MouseUp(object sender, MouseEventArgs e)
		{
			_pictureEye.Image = _imageEye;
			_passwordTextBox.UseSystemPasswordChar = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer components container is disposed only on an explicit Dispose, not
			// during finalization.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserConfigurationDialog));
			System.Windows.Forms.Label label1;
			System.Windows.Forms.Label label2;
			this._nameTextBox = new System.Windows.Forms.TextBox();
			this._cancelButton = new System.Windows.Forms.Button();
			this._okButton = new System.Windows.Forms.Button();
			this._passwordTextBox = new System.Windows.Forms.TextBox();
			this._panPasswordStrength = new System.Windows.Forms.Panel();
			this._passwordStrengthLabel = new System.Windows.Forms.Label();
			this._confirmPasswordLabel = new System.Windows.Forms.Label();
			this._confirmPasswordTextBox = new System.Windows.Forms.TextBox();
			this._comboGroup = new System.Windows.Forms.ComboBox();
			this._lbDefaultGroup = new System.Windows.Forms.Label();
			this._cbPwdCanBeChanged = new System.Windows.Forms.CheckBox();
			this._cbPwdMustBeChanged = new System.Windows.Forms.CheckBox();
			this._oldPasswordTextBox = new System.Windows.Forms.TextBox();
			this._labelOldPW = new System.Windows.Forms.Label();
			this._cbKeepPassword = new System.Windows.Forms.CheckBox();
			this._pictureEye = new System.Windows.Forms.PictureBox();
			this.labelInfoActivePasswordPolicyViolation = new System.Windows.Forms.Label();
			this.infoActivePasswordPolicyViolation = new System.Windows.Forms.TextBox();
			this._picturePasswordInfo = new System.Windows.Forms.PictureBox();
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this._pictureEye)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._picturePasswordInfo)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// _nameTextBox
			// 
			resources.ApplyResources(this._nameTextBox, "_nameTextBox");
			this._nameTextBox.Name = "_nameTextBox";
			this._nameTextBox.TextChanged += new System.EventHandler(this._nameTextBox_TextChanged);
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
			this._okButton.Click += new System.EventHandler(this._okButton_Click);
			// 
			// _passwordTextBox
			// 
			resources.ApplyResources(this._passwordTextBox, "_passwordTextBox");
			this._passwordTextBox.Name = "_passwordTextBox";
			this._passwordTextBox.UseSystemPasswordChar = true;
			this._passwordTextBox.TextChanged += new System.EventHandler(this._passwordTextBox_TextChanged);
			// 
			// _panPasswordStrength
			// 
			resources.ApplyResources(this._panPasswordStrength, "_panPasswordStrength");
			this._panPasswordStrength.Name = "_panPasswordStrength";
			// 
			// _passwordStrengthLabel
			// 
			resources.ApplyResources(this._passwordStrengthLabel, "_passwordStrengthLabel");
			this._passwordStrengthLabel.Name = "_passwordStrengthLabel";
			// 
			// _confirmPasswordLabel
			// 
			resources.ApplyResources(this._confirmPasswordLabel, "_confirmPasswordLabel");
			this._confirmPasswordLabel.Name = "_confirmPasswordLabel";
			// 
			// _confirmPasswordTextBox
			// 
			resources.ApplyResources(this._confirmPasswordTextBox, "_confirmPasswordTextBox");
			this._confirmPasswordTextBox.Name = "_confirmPasswordTextBox";
			this._confirmPasswordTextBox.UseSystemPasswordChar = true;
			this._confirmPasswordTextBox.TextChanged += new System.EventHandler(this._confirmPasswordTextBox_TextChanged);
			this._confirmPasswordTextBox.Enter += new System.EventHandler(this._confirmPasswordTextBox_Enter);
			// 
			// _comboGroup
			// 
			resources.ApplyResources(this._comboGroup, "_comboGroup");
			this._comboGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._comboGroup.FormattingEnabled = true;
			this._comboGroup.Name = "_comboGroup";
			// 
			// _lbDefaultGroup
			// 
			resources.ApplyResources(this._lbDefaultGroup, "_lbDefaultGroup");
			this._lbDefaultGroup.Name = "_lbDefaultGroup";
			// 
			// _cbPwdCanBeChanged
			// 
			resources.ApplyResources(this._cbPwdCanBeChanged, "_cbPwdCanBeChanged");
			this._cbPwdCanBeChanged.Name = "_cbPwdCanBeChanged";
			this._cbPwdCanBeChanged.UseVisualStyleBackColor = true;
			this._cbPwdCanBeChanged.CheckedChanged += new System.EventHandler(this._cbPwdCanBeChanged_CheckedChanged);
			// 
			// _cbPwdMustBeChanged
			// 
			resources.ApplyResources(this._cbPwdMustBeChanged, "_cbPwdMustBeChanged");
			this._cbPwdMustBeChanged.Name = "_cbPwdMustBeChanged";
			this._cbPwdMustBeChanged.UseVisualStyleBackColor = true;
			// 
			// _oldPasswordTextBox
			// 
			resources.ApplyResources(this._oldPasswordTextBox, "_oldPasswordTextBox");
			this._oldPasswordTextBox.Name = "_oldPasswordTextBox";
			this._oldPasswordTextBox.UseSystemPasswordChar = true;
			// 
			// _labelOldPW
			// 
			resources.ApplyResources(this._labelOldPW, "_labelOldPW");
			this._labelOldPW.Name = "_labelOldPW";
			// 
			// _cbKeepPassword
			// 
			resources.ApplyResources(this._cbKeepPassword, "_cbKeepPassword");
			this._cbKeepPassword.Name = "_cbKeepPassword";
			this._cbKeepPassword.UseVisualStyleBackColor = true;
			this._cbKeepPassword.CheckedChanged += new System.EventHandler(this._cbKeepPassword_CheckedChanged);
			// 
			// _pictureEye
			// 
			resources.ApplyResources(this._pictureEye, "_pictureEye");
			this._pictureEye.BackColor = this._passwordTextBox.BackColor;
			this._pictureEye.Name = "_pictureEye";
			this._pictureEye.TabStop = false;
			this._pictureEye.MouseDown += new System.Windows.Forms.MouseEventHandler(this._pictureEye_MouseDown);
			this._pictureEye.MouseUp += new System.Windows.Forms.MouseEventHandler(this._pictureEye_MouseUp);
			// 
			// labelInfoActivePasswordPolicyViolation
			// 
			resources.ApplyResources(this.labelInfoActivePasswordPolicyViolation, "labelInfoActivePasswordPolicyViolation");
			this.labelInfoActivePasswordPolicyViolation.Name = "labelInfoActivePasswordPolicyViolation";
			// 
			// infoActivePasswordPolicyViolation
			// 
			resources.ApplyResources(this.infoActivePasswordPolicyViolation, "infoActivePasswordPolicyViolation");
			this.infoActivePasswordPolicyViolation.BackColor = System.Drawing.SystemColors.Control;
			this.infoActivePasswordPolicyViolation.Name = "infoActivePasswordPolicyViolation";
			this.infoActivePasswordPolicyViolation.TabStop = false;
			// 
			// _picturePasswordInfo
			// 
			resources.ApplyResources(this._picturePasswordInfo, "_picturePasswordInfo");
			this._picturePasswordInfo.Name = "_picturePasswordInfo";
			this._picturePasswordInfo.TabStop = false;
			// 
			// UserConfigurationDialog
			// 
			this.AcceptButton = this._okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this._picturePasswordInfo);
			this.Controls.Add(this.infoActivePasswordPolicyViolation);
			this.Controls.Add(this.labelInfoActivePasswordPolicyViolation);
			this.Controls.Add(this._pictureEye);
			this.Controls.Add(this._panPasswordStrength);
			this.Controls.Add(this._cbKeepPassword);
			this.Controls.Add(this._labelOldPW);
			this.Controls.Add(this._oldPasswordTextBox);
			this.Controls.Add(this._cbPwdMustBeChanged);
			this.Controls.Add(this._cbPwdCanBeChanged);
			this.Controls.Add(this._lbDefaultGroup);
			this.Controls.Add(this._comboGroup);
			this.Controls.Add(this._confirmPasswordLabel);
			this.Controls.Add(this._passwordStrengthLabel);
			this.Controls.Add(this._confirmPasswordTextBox);
			this.Controls.Add(label2);
			this.Controls.Add(this._passwordTextBox);
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(label1);
			this.Controls.Add(this._nameTextBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UserConfigurationDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this._pictureEye)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._picturePasswordInfo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
