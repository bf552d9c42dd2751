/*
 * Shows the users held in memory in a two-column list sorted by name, with buttons above it to add
 * or edit a user. Both commands open the user configuration dialog with parameters built from the
 * password policy, and for editing, from the selected user. Only an OK result changes the list.
 * Fill then rebuilds the rows from _userList. Each row's Tag holds its User, which is how EditUser
 * finds the user to change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Security;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.SecurityManager.UI
{
	/// <summary>
	/// The security screen: the users (name and group) with commands to add a user and to change one
	/// through the user configuration dialog, under the runtime's password policy.
	/// </summary>
	public class SecurityScreen : UserControl, IView
	{
		/// <summary>
		/// The groups offered when adding; the edit parameters pass no groups and EditUser never
		/// sets Group, so a user's group stays as first chosen.
		/// </summary>
		internal static readonly string[] GROUPS = new string[] { "Administrator", "Developer", "Service", "Watch" };

		private readonly ListView _users = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
		/// <summary>
		/// The data behind the list; the ListView mirrors it only after Fill, so changes go here
		/// first and Fill follows.
		/// </summary>
		private readonly List<User> _userList = new List<User>();

		public SecurityScreen()
		{
			_users.Columns.Add(Resources.SecurityScreen_User, 200);
			_users.Columns.Add(Resources.SecurityScreen_Group, 150);
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
			var addButton = new Button { Text = Resources.SecurityScreen_AddUser, AutoSize = true };
			var editButton = new Button { Text = Resources.SecurityScreen_EditUser, AutoSize = true };
			addButton.Click += (s, e) => AddUser();
			editButton.Click += (s, e) => EditUser();
			buttons.Controls.Add(addButton);
			buttons.Controls.Add(editButton);
			// Added before the buttons so the bar docks first at the top and the Fill-docked list
			// takes the rest; in the reverse order the list would sit under the bar.
			Controls.Add(_users);
			Controls.Add(buttons);
		}

		/// <summary>
		/// The password rules that the device sets for its users.
		/// </summary>
		internal IRuntimePasswordPolicy PasswordPolicy { get; } = new RuntimePasswordPolicy();

		internal IEnumerable<User> Users => _userList;

		internal ListView UserList => _users;

		internal void AddUser()
		{
			var parameters = new X509UiServiceUserConfigurationDialogParameters
			{
				Caption = Resources.SecurityScreen_AddUserCaption,
				IsAddingNewUser = true,
				UserMustEnterPassword = true,
				UserCanChangePassword = true,
				Groups = GROUPS,
				RuntimePasswordPolicy = PasswordPolicy,
			};
			using (var dialog = new UserConfigurationDialog())
			{
				dialog.Initialize(parameters);
				if (dialog.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				// Drops any user of the same name, ignoring case, so adding "admin" after "Admin"
				// replaces that user instead of creating a duplicate.
				_userList.RemoveAll(u => string.Equals(u.Name, dialog.UserName, StringComparison.OrdinalIgnoreCase));
				_userList.Add(new User { Name = dialog.UserName, Group = dialog.SelectedGroup, Password = dialog.Password, CanChangePassword = dialog.UserCanChangePwd, MustChangePassword = dialog.UserMustChangePwd });
			}
			Fill();
		}

		/// <summary>
		/// Changes the selected user's password and flags (keeping the password is allowed).
		/// </summary>
		internal void EditUser()
		{
			// Acts only when exactly one row is selected; with MultiSelect off, anything else
			// means no selection.
			User user = _users.SelectedItems.Count == 1 ? (User)_users.SelectedItems[0].Tag : null;
			if (user == null)
			{
				return;
			}
			var parameters = new X509UiServiceUserConfigurationDialogParameters
			{
				Caption = string.Format(Resources.SecurityScreen_EditUserCaption, user.Name),
				ExistingUsername = user.Name,
				IsAddingNewUser = false,
				UserMustEnterPassword = false,
				UserCanChangePassword = user.CanChangePassword,
				UserMustChangePassword = user.MustChangePassword,
				RuntimePasswordPolicy = PasswordPolicy,
			};
			using (var dialog = new UserConfigurationDialog())
			{
				dialog.Initialize(parameters);
				if (dialog.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				// With UserMustEnterPassword false the dialog can report that the password is
				// kept; the stored one changes only otherwise.
				if (!dialog.KeepPassword)
				{
					user.Password = dialog.Password;
				}
				user.CanChangePassword = dialog.UserCanChangePwd;
				user.MustChangePassword = dialog.UserMustChangePwd;
			}
			Fill();
		}

		private void Fill()
		{
			// The rows are rebuilt from scratch, which also clears the current selection.
			_users.Items.Clear();
			foreach (User user in _userList.OrderBy(u => u.Name, StringComparer.OrdinalIgnoreCase))
			{
				// A null group shows as empty text.
				var item = new ListViewItem(new[] { user.Name, user.Group ?? string.Empty }) { Tag = user };
				_users.Items.Add(item);
			}
		}

		internal class User
		{
			public string Name { get; set; }
			public string Group { get; set; }
			public string Password { get; set; }
			public bool CanChangePassword { get; set; }
			public bool MustChangePassword { get; set; }
		}

		#region IView

		public Control Control => this;

		public Control[] Panes => new Control[0];

		public string Caption => Resources.SecurityScreenName;

		public string Description => Resources.SecurityScreenDescription;

		public Icon SmallIcon => UIHelper.ICON_SECURITY_SCREEN;

		public Icon LargeIcon => UIHelper.ICON_SECURITY_SCREEN;

		public DockingPosition DefaultDockingPosition => DockingPosition.Document;

		public DockingPosition PossibleDockingPositions => DockingPosition.Document | DockingPosition.Float;

		/// <summary>
		/// No standard command applies, so ExecuteStandardCommand does nothing.
		/// </summary>
		public bool CanExecuteStandardCommand(Guid commandGuid) => false;

		public void ExecuteStandardCommand(Guid commandGuid)
		{
		}

		#endregion
	}
}
