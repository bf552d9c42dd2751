/*
 * Filters a list of library display names by a case-insensitive substring and shows the matches
 * sorted. Setting LibraryFilter or typing in the search box rebuilds the list at once. The first
 * match is preselected, so OK or a double-click gives SelectedLibrary whenever anything matches.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// Finds a library by a part of its name among the libraries of the filter.
    /// </summary>
    internal class FindLibraryDialog2 : Form
    {
        private readonly TextBox _searchBox = new TextBox { Dock = DockStyle.Top };
        private readonly ListBox _results = new ListBox { Dock = DockStyle.Fill };
        /// <summary>
        /// Never null: the setter turns null into an empty array.
        /// </summary>
        private string[] _libraryFilter = new string[0];

        internal FindLibraryDialog2()
        {
            Text = Strings.FindLibraryDialogCaption;
            Size = new Size(420, 360);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            var ok = new Button { Text = Strings.OK, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(_results);
            Controls.Add(_searchBox);
            Controls.Add(ok);
            AcceptButton = ok;
            // Each change of the text, including one made through SearchText, filters the list
            // again.
            _searchBox.TextChanged += (s, e) => Refill();
            // A double-click accepts the clicked entry in the same way as OK.
            _results.DoubleClick += (s, e) => { DialogResult = DialogResult.OK; Close(); };
        }

        /// <summary>The display names to search.</summary>
        internal string[] LibraryFilter
        {
            get => _libraryFilter;
            set
            {
                _libraryFilter = value ?? new string[0];
                Refill();
            }
        }

        internal string SearchText
        {
            get => _searchBox.Text;
            set => _searchBox.Text = value;
        }

        /// <summary>The library chosen, or null.</summary>
        internal string SelectedLibrary => _results.SelectedItem as string;

        private void Refill()
        {
            _results.BeginUpdate();
            _results.Items.Clear();
            // Empty search text matches every name, since IndexOf of an empty string returns 0;
            // for example "util" matches any name that contains "Util".
            foreach (string stName in _libraryFilter.Where(n => n.IndexOf(_searchBox.Text, StringComparison.OrdinalIgnoreCase) >= 0).OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
                _results.Items.Add(stName);
            // Preselecting the first match means SelectedLibrary is null only when nothing
            // matches.
            if (_results.Items.Count > 0)
                _results.SelectedIndex = 0;
            _results.EndUpdate();
        }
    }
}
