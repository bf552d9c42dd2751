/*
 * Builds a form with a check-box tree of a structured view of the primary project, a check box and
 * OK/Cancel buttons. The constructor reads the project's profile and the current selection and
 * pre-checks nodes. Once the dialog closes, the caller reads the checked nodes, the check box and
 * the profile.
 */
namespace PELTELOR.ElreVia.ObjectCommands {

    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Objects;

    /// <summary>
    /// Chooses the objects of the primary project to export (checking a node checks its subtree;
    /// the nodes selected in the project tree come checked) and whether every subtree gets a file
    /// of its own. The profile is the project's.
    /// </summary>
    internal class ExportDialog : Form {

        private readonly TreeView _tree = new TreeView { CheckBoxes = true, Dock = DockStyle.Fill };
        private readonly CheckBox _oneFilePerSubtree = new CheckBox { Dock = DockStyle.Bottom, Text = Strings.ExportOneFilePerSubtree };
        private Profile _profile;
        private string _stProfileName;

        public ExportDialog() {
            Text = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ExportTitle");
            Size = new Size(420, 480);
            StartPosition = FormStartPosition.CenterParent;
            var ok = new Button { Text = Strings.OK, DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            var cancel = new Button { Text = Strings.Cancel, DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(_tree);
            Controls.Add(_oneFilePerSubtree);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            // WinForms raises AfterCheck with action Unknown when Checked is set in code, so only
            // a user click cascades down. The cascade's own updates and the initial checks from
            // AddNodes do not start further passes.
            _tree.AfterCheck += (s, e) => {
                if (e.Action != TreeViewAction.Unknown) {
                    SetChecked(e.Node.Nodes, e.Node.Checked);
                }
            };

            // Without a primary project the tree stays empty, and Profile and ProfileName stay
            // null.
            IProject project = APEnvironment.Engine.Projects.PrimaryProject;
            if (project != null) {
                APEnvironment.ObjectMgr.GetProfile(project.Handle, out _profile, out _stProfileName);
                ISVNode[] selected = project.SelectedSVNodes ?? new ISVNode[0];
                // The first selected node decides the view. With no selection, the view for the
                // project's root is asked for.
                IStructuredView view = selected.Length > 0 ? selected[0].StructuredView
                    : APEnvironment.StructuredViewDeterminator.GetStructuredViewForRootObjectType(project.Handle, typeof(object));
                AddNodes(_tree.Nodes, view.Nodes, new HashSet<Guid>(selected.Select(n => n.ObjectGuid)), false);
                _tree.ExpandAll();
            }
        }

        /// <summary>
        /// Built anew on each read, depth first with parents before children. A checked node under
        /// an unchecked parent is still listed, since the walk enters every node.
        /// </summary>
        public ICollection<ISVNode> SelectedSVNodes {
            get {
                var nodes = new List<ISVNode>();
                CollectChecked(_tree.Nodes, nodes);
                return nodes;
            }
        }

        public bool OneFilePerSubtree => _oneFilePerSubtree.Checked;

        public Profile Profile => _profile;

        public string ProfileName => _stProfileName;

        private static void AddNodes(TreeNodeCollection target, ISVNode[] svNodes, HashSet<Guid> selected, bool bParentChecked) {
            foreach (ISVNode svNode in svNodes) {
                // A node is checked when an ancestor was or when its own guid is among the
                // selected ones, so a selected folder arrives with its whole subtree checked.
                bool bChecked = bParentChecked || selected.Contains(svNode.ObjectGuid);
                TreeNode node = target.Add(svNode.Name);
                node.Tag = svNode;
                node.Checked = bChecked;
                // A null child list counts as empty.
                AddNodes(node.Nodes, svNode.Children ?? new ISVNode[0], selected, bChecked);
            }
        }

        private static void SetChecked(TreeNodeCollection nodes, bool bChecked) {
            foreach (TreeNode node in nodes) {
                node.Checked = bChecked;
                SetChecked(node.Nodes, bChecked);
            }
        }

        private static void CollectChecked(TreeNodeCollection nodes, List<ISVNode> result) {
            foreach (TreeNode node in nodes) {
                if (node.Checked) {
                    result.Add((ISVNode)node.Tag);
                }
                CollectChecked(node.Nodes, result);
            }
        }
    }
}
