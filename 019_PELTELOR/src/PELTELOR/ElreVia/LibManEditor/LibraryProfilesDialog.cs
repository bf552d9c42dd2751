/*
 * Shows the library profile read-only: one row per profile entry with its placeholder, compiler
 * version and resolution. The rows are filled once in the constructor and never refreshed while
 * the dialog is open.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// The library profile: which library each placeholder resolves to for which compiler version.
    /// </summary>
    internal class LibraryProfilesDialog : Form
    {
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

        internal LibraryProfilesDialog()
        {
            Text = Strings.ProfilesDialogCaption;
            Size = new Size(560, 380);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            _list.Columns.Add(Strings.ProfilePlaceholder, 160);
            _list.Columns.Add(Strings.ProfileCompilerVersion, 110);
            _list.Columns.Add(Strings.ProfileResolution, 260);
            var close = new Button { Text = Strings.Close, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            // The list is added before the bottom-docked button, so the button docks first and the
            // list fills only the space left above it.
            Controls.Add(_list);
            Controls.Add(close);
            // Enter and Escape both press Close, so the dialog always ends with DialogResult.OK.
            AcceptButton = CancelButton = close;
            ILibraryProfileManager profiles = Common.LibraryProfileMgr;
            // With no profile manager the list stays empty. Entries are sorted by placeholder
            // name, then by compiler version, and a null version leaves that cell blank.
            foreach (ILibraryProfileEntry entry in (profiles?.GetEntries() ?? new ILibraryProfileEntry[0]).OrderBy(e => e.PlaceholderName).ThenBy(e => e.CompilerVersion))
                _list.Items.Add(new ListViewItem(new[] { entry.PlaceholderName, entry.CompilerVersion?.ToString(), entry.Resolution }));
        }
    }
}
