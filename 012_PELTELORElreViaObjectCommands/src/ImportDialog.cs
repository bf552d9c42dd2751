namespace PELTELOR.ElreVia.ObjectCommands {

    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Objects;

    /// <summary>
    /// Shown modeless by the import: the objects read from the files (all checked; checking a node
    /// checks its subtree) and the target in the primary project (the project itself or one of
    /// its objects). OK and Cancel only set DialogResult; the import closes the dialog.
    /// </summary>
    internal class ImportDialog : Form {

        private readonly TreeView _entries = new TreeView { CheckBoxes = true, Dock = DockStyle.Fill };
        private readonly TreeView _targets = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private IPSObjectStreamEntry[] _allEntries = new IPSObjectStreamEntry[0];
        private IPSObjectStreamEntry[] _selectedEntries = new IPSObjectStreamEntry[0];
        private IPSNode _selectedTarget;

        public ImportDialog() {
            Text = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportTitle");
            Size = new Size(640, 480);
            StartPosition = FormStartPosition.CenterParent;
            var split = new SplitContainer { Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(_entries);
            split.Panel1.Controls.Add(new Label { Dock = DockStyle.Top, Text = Strings.ImportEntries });
            split.Panel2.Controls.Add(_targets);
            split.Panel2.Controls.Add(new Label { Dock = DockStyle.Top, Text = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "SelectImportTarget") });
            var ok = new Button { Text = Strings.OK, Dock = DockStyle.Right };
            var cancel = new Button { Text = Strings.Cancel, Dock = DockStyle.Right };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(split);
            Controls.Add(buttons);
            ok.Click += (s, e) => {
                _selectedTarget = _targets.SelectedNode?.Tag as IPSNode;
                var entries = new List<IPSObjectStreamEntry>();
                CollectChecked(_entries.Nodes, entries);
                _selectedEntries = _allEntries.Where(entries.Contains).ToArray();
                DialogResult = DialogResult.OK;
            };
            cancel.Click += (s, e) => DialogResult = DialogResult.Cancel;
            FormClosing += (s, e) => {
                if (DialogResult == DialogResult.None) {
                    DialogResult = DialogResult.Cancel;
                }
            };
            _entries.AfterCheck += (s, e) => {
                if (e.Action != TreeViewAction.Unknown) {
                    SetChecked(e.Node.Nodes, e.Node.Checked);
                }
            };
        }

        /// <summary>
        /// Fills the entry tree (an entry goes under the entry of its parent object, if that was
        /// read too) and the target tree of the primary project.
        /// </summary>
        public void Initialize(IPSObjectStreamEntry[] entries) {
            _allEntries = entries ?? new IPSObjectStreamEntry[0];
            var nodes = new Dictionary<Guid, TreeNode>();
            foreach (IPSObjectStreamEntry entry in _allEntries) {
                TreeNodeCollection parent = nodes.TryGetValue(entry.MetaObject.ParentObjectGuid, out TreeNode parentNode) ? parentNode.Nodes : _entries.Nodes;
                TreeNode node = parent.Add(entry.MetaObject.Name);
                node.Tag = entry;
                node.Checked = true;
                nodes[entry.MetaObject.ObjectGuid] = node;
            }
            _entries.ExpandAll();

            TreeNode top = _targets.Nodes.Add(Strings.ImportTargetProject);
            IProject project = APEnvironment.Engine.Projects.PrimaryProject;
            if (project != null) {
                AddTargets(top.Nodes, APEnvironment.ObjectMgr.GetProjectStructure(project.Handle).Nodes);
            }
            _targets.ExpandAll();
            _targets.SelectedNode = top;
        }

        /// <summary>
        /// The target chosen at OK; null for the project itself.
        /// </summary>
        public IPSNode SelectedTargetNode => _selectedTarget;

        /// <summary>
        /// The entries checked at OK, in the order they were read.
        /// </summary>
        public IEnumerable<IPSObjectStreamEntry> GetSelectedEntries() => _selectedEntries;

        private static void AddTargets(TreeNodeCollection target, IPSNode[] psNodes) {
            foreach (IPSNode psNode in psNodes) {
                TreeNode node = target.Add(psNode.Name);
                node.Tag = psNode;
                AddTargets(node.Nodes, psNode.GetNodes());
            }
        }

        private static void SetChecked(TreeNodeCollection nodes, bool bChecked) {
            foreach (TreeNode node in nodes) {
                node.Checked = bChecked;
                SetChecked(node.Nodes, bChecked);
            }
        }

        private static void CollectChecked(TreeNodeCollection nodes, List<IPSObjectStreamEntry> result) {
            foreach (TreeNode node in nodes) {
                if (node.Checked) {
                    result.Add((IPSObjectStreamEntry)node.Tag);
                }
                CollectChecked(node.Nodes, result);
            }
        }
    }
}
