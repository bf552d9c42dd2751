/*
 * Lists an installed library's properties as property-value rows in a two-column list. Initialize
 * appends one row per property through Add, which turns null values into empty text so that
 * Details can read every second cell.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// The properties of an installed library: names, version, company, repository, file,
    /// categories and dependencies.
    /// </summary>
    internal class ManagedLibraryDetailsDialog : Form
    {
        /// <summary>
        /// The header cannot be clicked, so the row order stays as Initialize added it.
        /// </summary>
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.Nonclickable };

        internal ManagedLibraryDetailsDialog()
        {
            Text = Strings.DetailsDialogCaption;
            Size = new Size(520, 360);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            _list.Columns.Add(Strings.DetailsProperty, 150);
            _list.Columns.Add(Strings.DetailsValue, 340);
            var close = new Button { Text = Strings.Close, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(_list);
            Controls.Add(close);
            AcceptButton = CancelButton = close;
        }

        /// <summary>
        /// The rows shown: property and value.
        /// </summary>
        internal IEnumerable<KeyValuePair<string, string>> Details => _list.Items.Cast<ListViewItem>().Select(i => new KeyValuePair<string, string>(i.Text, i.SubItems[1].Text));

        /// <summary>
        /// Rows are appended to whatever the list already holds, and applicationGuid is not read.
        /// </summary>
        internal void Initialize(IManagedLibrary library, IManagedLibraryRepository repository, Guid applicationGuid)
        {
            IManagedLibraryManager mgr = APEnvironment.ManagedLibraryMgr;
            Add(Strings.DetailsDisplayName, library.DisplayName);
            Add(Strings.DetailsTitle, library.Title);
            Add(Strings.DetailsVersion, library.Version?.ToString());
            Add(Strings.DetailsCompany, library.Company);
            Add(Strings.DetailsDefaultNamespace, library.DefaultNamespace);
            // A null repository gives an empty value.
            Add(Strings.DetailsRepository, repository?.Name);
            Add(Strings.DetailsFile, mgr.GetFilePath(library));
            // Each category id shows its category's default name, or the id itself when no
            // category is found. A null id list gives an empty value.
            Add(Strings.DetailsCategories, string.Join(", ", (library.CategoryIds ?? new Guid[0]).Select(id => mgr.GetLibraryCategory(id)?.DefaultName ?? id.ToString())));
            Add(Strings.DetailsDependencies, string.Join(", ", library.Dependencies ?? new string[0]));
            // The license row appears only for IManagedLibrary2. It reads "none" when no license
            // is required; otherwise CheckLicense decides between valid and missing.
            if (library is IManagedLibrary2 library2)
                Add(Strings.DetailsLicense, library2.LicenseRequired ? (library2.CheckLicense() ? Strings.LicenseValid : Strings.LicenseMissing) : Strings.LicenseNone);
        }

        private void Add(string stProperty, string stValue)
        {
            _list.Items.Add(new ListViewItem(new[] { stProperty, stValue ?? string.Empty }));
        }
    }
}
