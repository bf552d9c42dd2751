using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManEditor.InputsOutputsView;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.NavigatorControl;

namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
    /// <summary>
    /// The lower part of the editor: the objects of the selected library (its navigator) and the
    /// description of the library or of the selected object.
    /// </summary>
    internal class LibraryContentsControl : UserControl
    {
        private readonly TreeView _navigator = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly TextBox _details = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };
        private readonly bool _bShowLibraryDetails;
        private Func<ILibManItem> _itemProvider;
        private LibManControl _editor;
        private ILibraryBrowser _browser;
        private IManagedLibrary _library;

        internal LibraryContentsControl(bool bShowLibraryDetails)
        {
            _bShowLibraryDetails = bShowLibraryDetails;
            var split = new SplitContainer { Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(_navigator);
            split.Panel2.Controls.Add(_details);
            Controls.Add(split);
            _navigator.AfterSelect += (s, e) => ShowDetails();
        }

        internal INavigator Navigator { get; set; }

        internal void Initialize(bool bShowGraphicalView, Func<ILibManItem> itemProvider, LibManControl editor)
        {
            _itemProvider = itemProvider;
            _editor = editor;
        }

        internal Control[] Panes => new Control[] { _navigator, _details };

        internal INavigatorControl NavigatorControl => new NavigatorControlAdapter(_navigator);

        /// <summary>The text shown beside the navigator.</summary>
        internal string DetailsText => _details.Text;

        /// <summary>The names of the objects the navigator shows, depth first.</summary>
        internal IEnumerable<string> NavigatorNames => AllNodes(_navigator.Nodes).Select(n => n.Text);

        internal bool CanExecuteStandardCommand(Guid commandGuid) => false;

        internal bool ExecuteStandardCommand(Guid commandGuid) => false;

        /// <summary>
        /// Shows the contents of the library selected in the tree (nothing if not exactly one is);
        /// the object with the guid is selected when the library holds it.
        /// </summary>
        internal void RefillNavigator(Guid objectGuidToSelect)
        {
            ILibManItem item = _itemProvider?.Invoke();
            _library = item != null ? Common.GetReferencedLibrary(item, out _) : null;
            _navigator.BeginUpdate();
            _navigator.Nodes.Clear();
            if (_library != null)
            {
                if (_browser == null || !_browser.Libraries.Contains(_library))
                    _browser = APEnvironment.ManagedLibraryMgr.GetLibraryBrowser(null, false);
                AddNodes(_navigator.Nodes, _browser.GetNodes(_library));
            }
            _navigator.EndUpdate();
            if (objectGuidToSelect != Guid.Empty)
                _navigator.SelectedNode = AllNodes(_navigator.Nodes).FirstOrDefault(n => ((ILibraryBrowserNode)n.Tag).ObjectGuid == objectGuidToSelect);
            ShowDetails();
        }

        private static void AddNodes(TreeNodeCollection target, ILibraryBrowserNode[] nodes)
        {
            if (nodes == null)
                return;
            foreach (ILibraryBrowserNode node in nodes.Where(n => !n.IsHidden))
            {
                var treeNode = new TreeNode(node.Name) { Tag = node };
                target.Add(treeNode);
                AddNodes(treeNode.Nodes, node.Nodes);
            }
        }

        private static IEnumerable<TreeNode> AllNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in AllNodes(node.Nodes))
                    yield return child;
            }
        }

        private void ShowDetails()
        {
            var sb = new StringBuilder();
            if (_navigator.SelectedNode?.Tag is ILibraryBrowserNode node)
            {
                sb.AppendLine(node.Name);
                if (node is ILibraryBrowserNode2 node2 && !string.IsNullOrEmpty(node2.Comment))
                    sb.AppendLine(node2.Comment);
            }
            else if (_library != null && _bShowLibraryDetails)
            {
                sb.AppendLine(_library.DisplayName);
                sb.AppendLine(Strings.DetailsTitle + ": " + _library.Title);
                sb.AppendLine(Strings.DetailsVersion + ": " + _library.Version);
                sb.AppendLine(Strings.DetailsCompany + ": " + _library.Company);
                sb.AppendLine(Strings.DetailsDefaultNamespace + ": " + _library.DefaultNamespace);
                if (_library.Dependencies != null && _library.Dependencies.Length > 0)
                    sb.AppendLine(Strings.DetailsDependencies + ": " + string.Join(", ", _library.Dependencies));
            }
            _details.Text = sb.ToString();
        }

        /// <summary>
        /// The variable is not shown separately; the views show the library again.
        /// </summary>
        internal void RefreshViews(string stVariable)
        {
            ShowDetails();
        }

        /// <summary>
        /// Selects the object in the navigator; false if the library shown does not hold it.
        /// </summary>
        internal bool SetSelectedObject(int nProjectHandle, Guid objectGuid)
        {
            TreeNode node = AllNodes(_navigator.Nodes).FirstOrDefault(n => ((ILibraryBrowserNode)n.Tag).ObjectGuid == objectGuid);
            if (node == null)
                return false;
            _navigator.SelectedNode = node;
            return true;
        }

        private class NavigatorControlAdapter : INavigatorControl
        {
            private readonly TreeView _tree;

            internal NavigatorControlAdapter(TreeView tree)
            {
                _tree = tree;
            }

            public ISVNode[] SelectedSVNodes => new ISVNode[0];

            public Control Control => _tree;

            public Guid StructuredViewGuid => Guid.Empty;

            public void UpdateNodes(Guid[] objectGuids) { }
        }
    }
}
