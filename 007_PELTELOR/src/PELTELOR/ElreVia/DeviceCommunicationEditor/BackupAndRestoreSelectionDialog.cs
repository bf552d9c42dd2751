/*
 * A form listing the backup names in the order given. The list's Tag keeps the IDirInfo list, so
 * SelectedDirInfo maps the selected index back to its entry.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    /// <summary>
    /// Lets the user pick one of the backup files found on the device.
    /// </summary>
    internal class BackupAndRestoreSelectionDialog : Form
    {
        private readonly ListBox _list = new ListBox();

        internal BackupAndRestoreSelectionDialog(IList<IDirInfo> backups)
        {
            _list.Dock = DockStyle.Fill;
            foreach (IDirInfo info in backups)
                _list.Items.Add(info.Name);
            _list.Tag = backups;
            // The first backup is preselected when there is one.
            if (_list.Items.Count > 0)
                _list.SelectedIndex = 0;
            // Setting DialogResult closes the modal dialog, so a double-click works like OK.
            _list.DoubleClick += (s, e) => DialogResult = DialogResult.OK;
            Controls.Add(_list);
        }

        internal IDirInfo SelectedDirInfo
        {
            get
            {
                IList<IDirInfo> backups = (IList<IDirInfo>)_list.Tag;
                // No selection gives index -1 and returns null, as with an empty list.
                return _list.SelectedIndex >= 0 ? backups[_list.SelectedIndex] : null;
            }
        }
    }
}
