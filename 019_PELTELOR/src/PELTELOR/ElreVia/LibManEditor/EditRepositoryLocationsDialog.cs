/*
 * Lets the user manage the list of library repositories through the managed library manager: add a
 * folder, remove an entry, or move one up or down. Each button runs its action through Guarded, so
 * an error becomes a message box instead of an exception. After every change Refill rebuilds the
 * list from the manager's current repositories, so the list always shows the manager's state. The
 * list order is the repository order of the manager.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// The locations of the library repositories: add a folder, remove one (the folder stays),
    /// move one up or down (the order is the search order).
    /// </summary>
    internal class EditRepositoryLocationsDialog : Form
    {
        /// <summary>
        /// MultiSelect is off, and SelectedRepository relies on exactly one selected row.
        /// </summary>
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
        private readonly TextBox _nameBox = new TextBox { Width = 120 };
        private readonly TextBox _folderBox = new TextBox { Width = 220 };

        internal EditRepositoryLocationsDialog()
        {
            Text = Strings.EditLocationsDialogCaption;
            Size = new Size(560, 380);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            _list.Columns.Add(Strings.LocationName, 140);
            _list.Columns.Add(Strings.LocationFolder, 380);
            var add = new Button { Text = Strings.AddLocation, AutoSize = true };
            var remove = new Button { Text = Strings.RemoveLocation, AutoSize = true };
            var up = new Button { Text = Strings.MoveUp, AutoSize = true };
            var down = new Button { Text = Strings.MoveDown, AutoSize = true };
            // Close is also the CancelButton, so both a click and Esc end the dialog with
            // DialogResult.OK.
            var close = new Button { Text = Strings.Close, DialogResult = DialogResult.OK, AutoSize = true };
            var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 64 };
            panel.Controls.AddRange(new Control[] { _nameBox, _folderBox, add, remove, up, down, close });
            // The list is added before the panel, so it fills the space the bottom-docked panel
            // leaves.
            Controls.Add(_list);
            Controls.Add(panel);
            CancelButton = close;
            // Name and folder are read from the two text boxes only when Add is clicked.
            add.Click += (s, e) => Guarded(() => AddLocation(_nameBox.Text, _folderBox.Text));
            remove.Click += (s, e) => Guarded(() => RemoveLocation(SelectedRepository));
            up.Click += (s, e) => Guarded(() => MoveLocation(SelectedRepository, -1));
            down.Click += (s, e) => Guarded(() => MoveLocation(SelectedRepository, 1));
            Refill();
        }

        /// <summary>
        /// Each row's Tag holds its repository, set in Refill; with no single selection this is
        /// null, and remove and move then do nothing.
        /// </summary>
        private IManagedLibraryRepository SelectedRepository => _list.SelectedItems.Count == 1 ? (IManagedLibraryRepository)_list.SelectedItems[0].Tag : null;

        /// <summary>
        /// Any exception from an action, such as a validation or system-repository error, is shown
        /// through the message service and stops there.
        /// </summary>
        private static void Guarded(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                APEnvironment.MessageService.Error(ex.Message);
            }
        }

        private void Refill()
        {
            // The list is rebuilt from scratch, so the selection is lost; MoveLocation selects the
            // row again afterwards.
            _list.Items.Clear();
            foreach (IManagedLibraryRepository repository in APEnvironment.ManagedLibraryMgr.GetAllRepositories())
                _list.Items.Add(new ListViewItem(new[] { repository.Name, repository.RootFolder }) { Tag = repository });
        }

        /// <summary>
        /// A new repository in the folder (made if missing), last in the search order.
        /// </summary>
        internal IManagedLibraryRepository AddLocation(string stName, string stFolder)
        {
            // Whitespace alone counts as empty, for the name and for the folder.
            if (string.IsNullOrWhiteSpace(stName) || string.IsNullOrWhiteSpace(stFolder))
                throw new ArgumentException(Strings.LocationNameAndFolderRequired);
            IManagedLibraryManager mgr = APEnvironment.ManagedLibraryMgr;
            // CreateDirectory does nothing if the folder already exists, so an existing folder can
            // be added as well.
            System.IO.Directory.CreateDirectory(stFolder.Trim());
            // Inserting at index RepositoryCount appends, so the new repository comes last; name
            // and folder are stored trimmed.
            IManagedLibraryRepository repository = mgr.InsertRepository(mgr.RepositoryCount, stFolder.Trim(), stName.Trim());
            Refill();
            return repository;
        }

        /// <summary>
        /// Takes the repository out of the list; its folder and libraries stay on disk.
        /// </summary>
        internal void RemoveLocation(IManagedLibraryRepository repository)
        {
            if (repository == null)
                return;
            // System repositories cannot be removed; the exception reaches Guarded, which shows it
            // with the repository's name.
            if (repository.IsSystemRepository)
                throw new InvalidOperationException(string.Format(Strings.SystemRepositoryNotRemovable, repository.Name));
            APEnvironment.ManagedLibraryMgr.RemoveRepository(repository, false);
            Refill();
        }

        internal void MoveLocation(IManagedLibraryRepository repository, int nOffset)
        {
            if (repository == null)
                return;
            IManagedLibraryManager mgr = APEnvironment.ManagedLibraryMgr;
            // Moving from index 2 with offset -1 gives 1; the top entry with -1 gives -1 and the
            // bottom one with +1 gives RepositoryCount, and both leave the order unchanged.
            int nIndex = mgr.FindRepository(repository) + nOffset;
            if (nIndex < 0 || nIndex >= mgr.RepositoryCount)
                return;
            mgr.MoveRepository(repository, nIndex);
            Refill();
            // Selects the moved repository's row again, so repeated Up or Down clicks keep moving
            // the same entry.
            _list.Items.Cast<ListViewItem>().First(i => i.Tag == repository).Selected = true;
        }
    }
}
