// The main window's project tree: the structured view of the primary project (picked by the
// IStructuredViewDeterminator) with add, rename, remove, move, copy and paste of objects, all
// through the object manager's undoable actions, and Edit > Undo / Redo; a double-click opens the
// object in its editor (a rename starts from the context menu only).
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.HostProgram
{
    public class ProjectTreeExtension : IMainWindowExtension
    {
        public void Extend(MainWindow window)
        {
            var tree = new ProjectTreeView(window.Guarded);
            window.Sides.Panel1.Controls.Add(tree);
            ToolStripMenuItem edit = window.GetMenu("Edit");
            var undo = new ToolStripMenuItem("Undo", null, (s, e) => window.Guarded(tree.Undo)) { ShortcutKeys = Keys.Control | Keys.Z };
            var redo = new ToolStripMenuItem("Redo", null, (s, e) => window.Guarded(tree.Redo)) { ShortcutKeys = Keys.Control | Keys.Y };
            edit.DropDownItems.Insert(0, undo);
            edit.DropDownItems.Insert(1, redo);
            edit.DropDownOpening += (s, e) => window.Guarded(() =>
            {
                IUndoManager manager = tree.UndoManager;
                undo.Enabled = manager != null && manager.CanUndo;
                redo.Enabled = manager != null && manager.CanRedo;
                undo.Text = "Undo" + (undo.Enabled ? " " + manager.UndoDescription : "");
                redo.Text = "Redo" + (redo.Enabled ? " " + manager.RedoDescription : "");
            });
            // the shortcuts stay with the closed menu
            edit.DropDownClosed += (s, e) => undo.Enabled = redo.Enabled = true;
        }
    }

    public partial class ProjectTreeView : TreeView
    {
        private static readonly Guid GUID_BINARYARCHIVEWRITER = new Guid("{2f6a9c30-5b1e-4d8a-a7c2-6e0b1d3f5a11}");
        private static readonly Guid GUID_BINARYARCHIVEREADER = new Guid("{2f6a9c30-5b1e-4d8a-a7c2-6e0b1d3f5a12}");
        private readonly Action<Action> _guarded;
        private byte[] _clipboard;

        public ProjectTreeView(Action<Action> guarded)
        {
            _guarded = guarded ?? (a => a());
            Dock = DockStyle.Fill;
            HideSelection = false;
            AllowDrop = true;
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Opening += (s, e) => BuildContextMenu();
            AfterLabelEdit += (s, e) =>
            {
                // Every finished edit is cancelled, so the node keeps its old text, unlike a plain
                // TreeView, which takes the typed label. The new name appears only after
                // RenameObject raises ObjectRenamed and Reload rebuilds the tree. LabelEdit is
                // switched off again once the event is over, so a later click on a selected node
                // does not start an edit.
                e.CancelEdit = true;
                BeginInvoke((Action)(() => LabelEdit = false));
                if (e.Label != null && e.Node.Tag is ISVNode node)
                    _guarded(() => Rename(node, e.Label));
            };
            AfterSelect += (s, e) =>
            {
                if (Project != null)
                    Project.SelectedSVNodes = SelectedNode?.Tag is ISVNode node ? new[] { node } : new ISVNode[0];
            };
            NodeMouseDoubleClick += (s, e) =>
            {
                if (e.Node?.Tag is ISVNode node)
                    _guarded(() => Open(node));
            };
            ItemDrag += (s, e) => DoDragDrop(CreateDragData((TreeNode)e.Item), DragDropEffects.Move | DragDropEffects.Copy);
            // Every drag over the tree reports Move, even with Ctrl held, although ItemDrag also
            // allows Copy, so a drop here never copies. DragDrop always calls Move.
            DragOver += (s, e) => e.Effect = DragDropEffects.Move;
            DragDrop += (s, e) =>
            {
                var dragged = (TreeNode)e.Data.GetData(typeof(TreeNode));
                TreeNode target = GetNodeAt(PointToClient(new System.Drawing.Point(e.X, e.Y)));
                if (dragged?.Tag is ISVNode node)
                    _guarded(() => Move(node, target?.Tag as ISVNode, -1));
            };
            IObjectManager objectManager = Projects.ObjectManager;
            objectManager.ObjectAdded += OnObjectChanged;
            objectManager.ObjectRemoved += OnObjectChanged;
            objectManager.ObjectRenamed += OnObjectChanged;
            objectManager.ObjectMoved += OnObjectChanged;
            Reload();
            InitializeNavigator();
        }

        private void OnObjectChanged(object sender, EventArgs e)
        {
            if (!IsDisposed)
                Reload();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                IObjectManager objectManager = Projects.ObjectManager;
                objectManager.ObjectAdded -= OnObjectChanged;
                objectManager.ObjectRemoved -= OnObjectChanged;
                objectManager.ObjectRenamed -= OnObjectChanged;
                objectManager.ObjectMoved -= OnObjectChanged;
            }
            base.Dispose(disposing);
        }

        public IProject Project => Projects.Primary;

        public IUndoManager UndoManager => Project == null ? null : Projects.ObjectManager.GetUndoManager(Project.Handle);

        /// <summary>The structured view that the determinator picks for the project's top objects.</summary>
        public IStructuredView StructuredView
        {
            get
            {
                if (Project == null)
                    return null;
                IObjectManager objectManager = Projects.ObjectManager;
                IPSNode first = objectManager.GetProjectStructure(Project.Handle).Nodes.FirstOrDefault();
                var determinator = (IStructuredViewDeterminator)ComponentModel.Singleton.Resolve(typeof(IStructuredViewDeterminator), true, false);
                return determinator.GetStructuredViewForRootObjectType(Project.Handle, first?.ObjectType ?? typeof(IObject));
            }
        }

        /// <summary>Shows the tree again, keeping the expanded nodes and the selection.</summary>
        public void Reload()
        {
            var expanded = new System.Collections.Generic.HashSet<Guid>(AllNodes(Nodes).Where(n => n.IsExpanded).Select(n => ((ISVNode)n.Tag).ObjectGuid));
            Guid selected = (SelectedNode?.Tag as ISVNode)?.ObjectGuid ?? Guid.Empty;
            BeginUpdate();
            Nodes.Clear();
            IStructuredView view = StructuredView;
            if (view != null)
                AddNodes(Nodes, view.Nodes, expanded);
            EndUpdate();
            SelectedNode = AllNodes(Nodes).FirstOrDefault(n => ((ISVNode)n.Tag).ObjectGuid == selected);
        }

        private static void AddNodes(TreeNodeCollection target, ISVNode[] nodes, System.Collections.Generic.HashSet<Guid> expanded)
        {
            foreach (ISVNode node in nodes)
            {
                var item = new TreeNode(node.Name + " (" + (node.ObjectType?.Name ?? "?") + ")") { Tag = node, Name = node.ObjectGuid.ToString() };
                target.Add(item);
                AddNodes(item.Nodes, node.Children, expanded);
                if (expanded.Contains(node.ObjectGuid) || expanded.Count == 0)
                    item.Expand();
            }
        }

        public static System.Collections.Generic.IEnumerable<TreeNode> AllNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in AllNodes(node.Nodes))
                    yield return child;
            }
        }

        /// <summary>The tree node of an object, or null.</summary>
        public TreeNode FindNode(Guid objectGuid) => AllNodes(Nodes).FirstOrDefault(n => ((ISVNode)n.Tag).ObjectGuid == objectGuid);

        public Guid Add(IObjectFactory factory, ISVNode parent, string stName)
        {
            IObject parentObject = parent == null ? null : Projects.ObjectManager.GetObjectToRead(Project.Handle, parent.ObjectGuid).Object;
            if (!factory.AcceptsParentObject(parentObject))
                throw new InvalidOperationException("A " + factory.Name + " cannot be added here.");
            IObject obj = factory.Create();
            Guid objectGuid = Projects.ObjectManager.AddObject(Project.Handle, parent?.ObjectGuid ?? Guid.Empty, Projects.NewObjectGuid(obj), obj, stName, -1);
            factory.ObjectCreated(Project.Handle, objectGuid);
            return objectGuid;
        }

        /// <summary>Opens the object in its editor (the frame picks it through the editor view factories).</summary>
        public Core.Views.IEditorView Open(ISVNode node)
            => Engine.Instance.Frame.OpenEditorView(Projects.ObjectManager.GetMetaObjectStub(Project.Handle, node.ObjectGuid), Guid.Empty, null);

        public void Rename(ISVNode node, string stNewName) => Projects.ObjectManager.RenameObject(Project.Handle, node.ObjectGuid, stNewName);

        public void Remove(ISVNode node) => Projects.ObjectManager.RemoveObject(Project.Handle, node.ObjectGuid);

        /// <summary>Moves the object under another node (null: the top) at an index (-1: last).</summary>
        public void Move(ISVNode node, ISVNode newParent, int nIndex)
        {
            if (newParent != null && newParent.ObjectGuid == node.ObjectGuid)
                return;
            Projects.ObjectManager.MoveObject(Project.Handle, node.ObjectGuid, newParent?.ObjectGuid ?? Guid.Empty, nIndex);
        }

        /// <summary>Copies the nodes with their subtrees into the tree's clipboard.</summary>
        public void Copy(params ISVNode[] nodes)
        {
            using (var stream = new MemoryStream())
            {
                ((IStructuredView2)StructuredView).CopyToStream(nodes, stream, GUID_BINARYARCHIVEWRITER, true, null);
                _clipboard = stream.ToArray();
            }
        }

        public bool CanPaste => _clipboard != null;

        /// <summary>Pastes the clipboard under a node (null: the top); a taken name gets a free one.</summary>
        public void Paste(ISVNode parent)
        {
            if (_clipboard == null)
                return;
            Exception error = null;
            using (var stream = new MemoryStream(_clipboard))
            {
                ((IStructuredView2)StructuredView).PasteFromStream(parent, stream, GUID_BINARYARCHIVEREADER,
                    (s, e) => error = error ?? e.Exception, null, null);
            }
            if (error != null)
                throw error;
        }

        public void Undo() => UndoManager?.Undo();

        public void Redo() => UndoManager?.Redo();

        private void BuildContextMenu()
        {
            ContextMenuStrip.Items.Clear();
            if (Project == null)
                return;
            var node = SelectedNode?.Tag as ISVNode;
            var add = new ToolStripMenuItem("Add object");
            foreach (Type type in ComponentModel.Singleton.FindImplementations(typeof(IObjectFactory)))
            {
                IObjectFactory factory;
                try { factory = (IObjectFactory)ComponentModel.Singleton.CreateInstance(type); }
                catch (Exception) { continue; }
                add.DropDownItems.Add(factory.Name, null, (s, e) => _guarded(() =>
                {
                    string stName = AskName(factory.ObjectBaseName ?? factory.Name);
                    if (stName != null)
                        Add(factory, node, stName);
                }));
            }
            ContextMenuStrip.Items.Add(add);
            if (node != null)
            {
                ContextMenuStrip.Items.Add("Rename", null, (s, e) => StartRename());
                ContextMenuStrip.Items.Add("Remove", null, (s, e) => _guarded(() => Remove(node)));
                ContextMenuStrip.Items.Add("Copy", null, (s, e) => _guarded(() => Copy(node)));
                ContextMenuStrip.Items.Add("Move up", null, (s, e) => _guarded(() => Move(node, node.Parent, Math.Max(0, node.Index - 1))));
                ContextMenuStrip.Items.Add("Move down", null, (s, e) => _guarded(() => Move(node, node.Parent, node.Index + 1)));
                ContextMenuStrip.Items.Add("Move to top", null, (s, e) => _guarded(() => Move(node, null, -1)));
            }
            var paste = new ToolStripMenuItem("Paste", null, (s, e) => _guarded(() => Paste(node))) { Enabled = CanPaste };
            ContextMenuStrip.Items.Add(paste);
        }

        /// <summary>Starts editing the selected node's name (a click on it does not).</summary>
        private void StartRename()
        {
            LabelEdit = SelectedNode != null;
            SelectedNode?.BeginEdit();
        }

        private string AskName(string stDefault)
        {
            using (var form = new Form { Text = "Name", Width = 320, Height = 120, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
            {
                var box = new TextBox { Text = stDefault, Dock = DockStyle.Top };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(box);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                return form.ShowDialog(FindForm()) == DialogResult.OK ? box.Text : null;
            }
        }
    }
}
