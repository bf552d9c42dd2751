/*
 * Lists every subject and user known to the password manager as a sorted row, fetching each
 * password up front with the master password given to Initialize. Reveal and Delete act only when
 * exactly one row is selected. Reveal flips that row's flag and refreshes the view, while Delete
 * removes the credential from the store and rebuilds the list through Fill. Initialize must run
 * before the dialog shows any rows, because the constructor sets no model.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.UserManagementUI
{
	/// <summary>
	/// Shows the stored credentials (subject, user, password hidden until revealed) and removes them.
	/// </summary>
	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_struct_project_protection_storage.htm")]
	public class PasswordManagerDialog : Form
	{
		private readonly TreeTableView _view = new TreeTableView { Dock = DockStyle.Fill };
		private readonly Button _revealButton = new Button { Text = Strings.PasswordMgr_Reveal, Dock = DockStyle.Left, Width = 110 };
		private readonly Button _deleteButton = new Button { Text = Strings.PasswordMgr_Delete, Dock = DockStyle.Left, Width = 110 };
		/// <summary>
		/// Passed to every GetPassword and RemovePassword call; null selects the store that the
		/// installation provides, when the manager has one.
		/// </summary>
		private string _masterPassword;

		public PasswordManagerDialog()
		{
			Text = Strings.PasswordMgr_Title;
			ClientSize = new Size(520, 300);
			ShowInTaskbar = false;
			var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
			var closeButton = new Button { Text = Strings.PasswordMgr_Close, Dock = DockStyle.Right, Width = 110, DialogResult = DialogResult.OK };
			buttons.Controls.Add(_deleteButton);
			buttons.Controls.Add(_revealButton);
			buttons.Controls.Add(closeButton);
			Controls.Add(_view);
			Controls.Add(buttons);
			// Esc presses the close button, so the dialog ends with DialogResult.OK either way.
			CancelButton = closeButton;
			_revealButton.Click += (s, e) => Reveal();
			_deleteButton.Click += (s, e) => Delete();
		}

		/// <summary>
		/// The master password (null for a store that the installation provides).
		/// </summary>
		public void Initialize(string masterPassword)
		{
			_masterPassword = masterPassword;
			Fill();
		}

		/// <summary>
		/// Null when no row or several rows are selected.
		/// </summary>
		internal PasswordManagerEntryNode SelectedEntry =>
			_view.SelectedNodes.Count == 1 ? _view.GetModelNode(_view.SelectedNodes[0]) as PasswordManagerEntryNode : null;

		internal TreeTableView View => _view;

		private void Fill()
		{
			var model = new EntriesModel();
			var entries = new ArrayList();
			// Without a password manager, the dialog shows an empty list.
			if (APEnvironment.PasswordMgrOrNull != null)
			{
				foreach (string sSubject in APEnvironment.PasswordMgrOrNull.GetSubjects())
				{
					foreach (string sUser in APEnvironment.PasswordMgrOrNull.GetUsers(sSubject))
					{
						// Example: a null master password with IsPasswordInstanceProvided true
						// reads from the provided store. Any other case asks GetPassword with the
						// master password, even when that password is null.
						string sPassword = _masterPassword == null && APEnvironment.PasswordMgrOrNull.IsPasswordInstanceProvided()
							? APEnvironment.PasswordMgrOrNull.GetPasswordInstanceProvided(sSubject, sUser)
							: APEnvironment.PasswordMgrOrNull.GetPassword(sSubject, sUser, _masterPassword);
						entries.Add(new PasswordManagerEntryNode(sSubject, sUser, sPassword));
					}
				}
			}
			// Sorted once here, and the rows go into the model in this order.
			entries.Sort(PasswordManagerEntryNodeComparer.Singleton);
			foreach (PasswordManagerEntryNode entry in entries)
			{
				model.Add(entry);
			}
			_view.Model = model;
		}

		/// <summary>
		/// Shows or hides the selected entry's password.
		/// </summary>
		internal void Reveal()
		{
			PasswordManagerEntryNode entry = SelectedEntry;
			if (entry == null)
			{
				return;
			}
			entry.Reveal = !entry.Reveal;
			// Assigning the same model again refreshes the rows so that the password cell follows
			// the new Reveal flag. The entry's row is then selected again so SelectedEntry still
			// finds it.
			_view.Model = _view.Model;
			_view.GetViewNode(entry).Selected = true;
		}

		internal void Delete()
		{
			PasswordManagerEntryNode entry = SelectedEntry;
			if (entry == null || APEnvironment.PasswordMgrOrNull == null)
			{
				return;
			}
			APEnvironment.PasswordMgrOrNull.RemovePassword(entry.Subject, entry.UserName, _masterPassword);
			// Fill creates new nodes, so Reveal toggles on other rows are not carried over.
			Fill();
		}

		private class EntriesModel : AbstractTreeTableModel
		{
			public EntriesModel()
			{
				UnderlyingModel.AddColumn(Strings.PasswordMgr_Subject, HorizontalAlignment.Left, IconLabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, true);
				UnderlyingModel.AddColumn(Strings.PasswordMgr_User, HorizontalAlignment.Left, IconLabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, true);
				UnderlyingModel.AddColumn(Strings.PasswordMgr_Password, HorizontalAlignment.Left, IconLabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, true);
			}

			public void Add(PasswordManagerEntryNode entry)
			{
				UnderlyingModel.AddRootNode(entry);
			}
		}
	}
}
