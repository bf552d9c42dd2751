/*
 * Shows the dependency tree of one installed library. Initialize rebuilds the tree, with Add
 * resolving each dependency name through the managed library manager and recursing into the
 * installed ones. The root library itself gets no row, only its dependencies. A shared ancestor
 * set, holding the current path, stops expansion at cycles. Rows flattens the tree depth first.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// The libraries an installed library depends on, each with its dependencies below and marked
    /// when it is not installed.
    /// </summary>
    internal class ManagedLibraryDependenciesDialog : Form
    {
        private readonly TreeView _tree = new TreeView { Dock = DockStyle.Fill };

        internal ManagedLibraryDependenciesDialog()
        {
            Text = Strings.DependenciesDialogCaption;
            Size = new Size(420, 360);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            var close = new Button { Text = Strings.Close, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(_tree);
            Controls.Add(close);
            AcceptButton = CancelButton = close;
        }

        /// <summary>The texts of the rows, depth first.</summary>
        internal IEnumerable<string> Rows => All(_tree.Nodes).Select(n => n.Text);

        /// <summary>
        /// A pre-order walk: each node comes before its children, and siblings keep their tree
        /// order.
        /// </summary>
        private static IEnumerable<TreeNode> All(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in All(node.Nodes))
                    yield return child;
            }
        }

        internal void Initialize(IManagedLibrary library)
        {
            _tree.Nodes.Clear();
            // Seeding the set with the root's display name means a dependency back to the root is
            // listed but not expanded. Names compare without regard to case.
            Add(_tree.Nodes, library, new HashSet<string>(System.StringComparer.OrdinalIgnoreCase) { library.DisplayName });
            _tree.ExpandAll();
        }

        private static void Add(TreeNodeCollection nodes, IManagedLibrary library, HashSet<string> ancestors)
        {
            foreach (string stDependency in library.Dependencies ?? new string[0])
            {
                IManagedLibrary dependency = APEnvironment.ManagedLibraryMgr.FindLibrary(stDependency, out _);
                // A dependency that is not found appears as its raw name plus the not-installed
                // suffix and gets no children.
                TreeNode node = nodes.Add(dependency == null ? stDependency + " " + Strings.NotInstalledSuffix : dependency.DisplayName);
                // Add returns false when the library is already on the current path; its node is
                // still shown but not expanded. For example, if A needs B and B needs A, the rows
                // are B, then A with nothing below.
                if (dependency != null && ancestors.Add(dependency.DisplayName))
                {
                    Add(node.Nodes, dependency, ancestors);
                    // Removing the name after the recursion keeps only the current path in the
                    // set, so a library reached through two separate branches is expanded under
                    // both.
                    ancestors.Remove(dependency.DisplayName);
                }
            }
        }
    }
}
