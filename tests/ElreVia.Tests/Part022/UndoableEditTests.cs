/*
 * Drives a ProjectTreeView over a new project through add, rename, move, remove, copy and paste.
 * After each edit and each Undo or Redo, it compares the tree's rendered text, and sometimes
 * object GUIDs looked up by dotted path. The constructor creates the project before the tree so
 * the tree shows that project, and Dispose frees the tree before the base closes the projects. One
 * test works through the main window's Edit menu and shortcuts, then reads the saved file back
 * with the host program. Another checks that refused edits leave both the tree and the undo
 * history untouched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.HostProgram;
using Xunit;

namespace ElreVia.Tests.Part022
{
    /// <summary>The main window's project tree: its edits and Edit > Undo / Redo.</summary>
    public class UndoableEditTests : ProjectTestBase
    {
        /// <summary>
        /// Created new for each test; the base constructor has already closed any project left open
        /// by an earlier test.
        /// </summary>
        private readonly IProject _project;
        private readonly ProjectTreeView _tree;
        /// <summary>
        /// One factory for every add, so each object these tests create is a folder.
        /// </summary>
        private readonly IObjectFactory _folder = new FolderObjectFactory();

        public UndoableEditTests()
        {
            _project = Engine.Instance.Projects.CreateProject(PathOf("edit.project"), true);
            _tree = new ProjectTreeView(null);
        }

        /// <summary>
        /// Turns a dotted path such as "A.B" into the object's GUID, finds the tree node for that
        /// GUID, and returns the structured-view node kept in its Tag; the tree's edit methods take
        /// these view nodes.
        /// </summary>
        private ISVNode Node(string stPath) => (ISVNode)_tree.FindNode(Find(_project, stPath)).Tag;

        /// <summary>The tree as text: "name(child,child)" for each top node.</summary>
        private string Shown() => string.Join(" ", _tree.Nodes.Cast<System.Windows.Forms.TreeNode>().Select(Text));

        /// <summary>
        /// Renders a node recursively: a leaf gives its name, a parent gives name(children) with
        /// the children separated by commas. For example, A with children B (holding D) and C gives
        /// "A(B(D),C)".
        /// </summary>
        private static string Text(System.Windows.Forms.TreeNode node)
        {
            string stName = ((ISVNode)node.Tag).Name;
            return node.Nodes.Count == 0 ? stName : stName + "(" + string.Join(",", node.Nodes.Cast<System.Windows.Forms.TreeNode>().Select(Text)) + ")";
        }

        [Fact]
        public void TreeEditsAreUndoneAndRedone()
        {
            _tree.Add(_folder, null, "A");
            _tree.Add(_folder, Node("A"), "B");
            _tree.Add(_folder, Node("A"), "C");
            _tree.Add(_folder, Node("A.B"), "D");
            Assert.Equal("A(B(D),C)", Shown());

            _tree.Rename(Node("A.C"), "C2");
            Assert.Equal("A(B(D),C2)", Shown());
            _tree.Undo();
            Assert.Equal("A(B(D),C)", Shown());
            _tree.Redo();
            Assert.Equal("A(B(D),C2)", Shown());

            // A null parent with index 0 puts C2 first among the top nodes, so the text becomes
            // "C2 A(B(D))".
            _tree.Move(Node("A.C2"), null, 0);
            Assert.Equal("C2 A(B(D))", Shown());
            _tree.Undo();
            Assert.Equal("A(B(D),C2)", Shown());

            // The removed subtree is swapped out to the working folder and comes back whole.
            Guid b = Find(_project, "A.B"), d = Find(_project, "A.B.D");
            _tree.Remove(Node("A.B"));
            Assert.Equal("A(C2)", Shown());
            Assert.NotEmpty(Directory.GetFiles(ObjectMgr.GetWorkingFolder(_project.Handle), "*.swappedobject"));
            _tree.Undo();
            Assert.Equal("A(B(D),C2)", Shown());
            Assert.Equal(b, Find(_project, "A.B"));
            Assert.Equal(d, Find(_project, "A.B.D"));
            _tree.Redo();
            Assert.Equal("A(C2)", Shown());
            // The undone move was dropped from the history when the removal was recorded, so after
            // this Undo of the removal the next Undo reverses the rename.
            _tree.Undo();

            _tree.Undo();
            Assert.Equal("A(B(D),C)", Shown());
            _tree.Redo();
            Assert.Equal("A(B(D),C2)", Shown());
        }

        [Fact]
        public void MainWindowUndoesByShortcutAfterTheEditMenuWasOpenedAndSavesTheProject()
        {
            // Show returns a window that is disposed at the end of the block; the project tree is
            // the single ProjectTreeView in its left panel.
            using (MainWindow window = Host.MainWindows.Show())
            {
                ProjectTreeView tree = window.Sides.Panel1.Controls.OfType<ProjectTreeView>().Single();
                Host.MainWindows.Item(window, "Undo"); // the Edit menu, opened with nothing to undo
                tree.Add(_folder, null, "A");
                // Ctrl+Z has to reach the tree's history even though the Edit menu was prepared
                // while that history was still empty.
                Host.MainWindows.Press(window, Keys.Control | Keys.Z);
                Assert.Empty(tree.Nodes);
                Host.MainWindows.Press(window, Keys.Control | Keys.Y);
                Assert.Equal("A", ((ISVNode)tree.Nodes[0].Tag).Name);
                Host.MainWindows.Item(window, "Save").PerformClick();
            }
            // Closing the projects lets the host program open the saved file on its own, so the
            // listing reflects only what was written to disk.
            CloseAll();
            var (rc, output, error) = RunHost("--project", PathOf("edit.project"), "--list-objects");
            Assert.True(rc == 0, error);
            // The listing ends with the folder that was added, undone and redone, so the save kept
            // the redone state.
            Assert.EndsWith("A (FolderObject)\n", output.Replace("\r", ""));
        }

        [Fact]
        public void PastedSubtreeIsUndoneAndRedone()
        {
            _tree.Add(_folder, null, "A");
            _tree.Add(_folder, Node("A"), "B");
            _tree.Add(_folder, null, "T");
            // Collects every ObjectAdded event raised during the pastes, so the test can check
            // that each one carries its PastedObject.
            var pasted = new List<ObjectAddedEventArgs>();
            ObjectEventHandler handler = (s, e) => pasted.Add((ObjectAddedEventArgs)e);
            ObjectMgr.ObjectAdded += handler;
            // Inside this block, a Debug.Assert hit by the copy, paste or undo code throws and
            // fails the test.
            using (new ThrowingTraceListener())
            {
                try
                {
                    _tree.Copy(Node("A"));
                    _tree.Paste(Node("T"));
                    // A null target pastes at the top level, where an A already exists, so the
                    // copy is named A_1.
                    _tree.Paste(null);
                    Assert.Equal("A(B) T(A(B)) A_1(B)", Shown());
                    // Two pastes of a two-object subtree raise four add events: A and B for each
                    // paste.
                    Assert.Equal(4, pasted.Count);
                    Assert.All(pasted, e => Assert.NotNull(e.PastedObject));
                    Assert.NotEqual(Find(_project, "A.B"), Find(_project, "T.A.B"));

                    _tree.Undo();
                    // The two Undos remove both pastes, newest first; the single Redo restores
                    // only the paste under T.
                    _tree.Undo();
                    Assert.Equal("A(B) T", Shown());
                    _tree.Redo();
                    Assert.Equal("A(B) T(A(B))", Shown());
                }
                finally
                {
                    ObjectMgr.ObjectAdded -= handler;
                }
            }
        }

        [Fact]
        public void RedonePasteKeepsItsGuids()
        {
            _tree.Add(_folder, null, "A");
            _tree.Add(_folder, Node("A"), "B");
            _tree.Copy(Node("A"));
            _tree.Paste(null);
            Guid pasted = Find(_project, "A_1"), child = Find(_project, "A_1.B");
            // Index -1 moves the pasted child to the end of the top level, which is why the final
            // text ends "A_1 B".
            _tree.Move(Node("A_1.B"), null, -1);
            _tree.Undo();
            // The first Undo reverses the move and the second the paste; the Redo below must
            // restore the pasted objects with the GUIDs they had before.
            _tree.Undo();
            _tree.Redo();
            Assert.Equal(pasted, Find(_project, "A_1"));
            Assert.Equal(child, Find(_project, "A_1.B"));
            // The Edit menu shows the move that a Redo would repeat, and it finds its object.
            Assert.NotNull(_tree.UndoManager.RedoDescription);
            _tree.Redo();
            Assert.Equal("A(B) A_1 B", Shown());
        }

        [Fact]
        public void RefusedEditsChangeNothing()
        {
            _tree.Add(_folder, null, "A");
            _tree.Add(_folder, Node("A"), "B");
            _tree.Add(_folder, null, "C");
            IUndoManager undo = _tree.UndoManager;
            string stUndo = undo.UndoDescription;

            // Each of these throws before any change: renaming C to "a" while A exists, a second
            // top-level "A", and moving A into its own child B.
            Assert.Throws<ArgumentException>(() => _tree.Rename(Node("C"), "a"));
            Assert.Throws<ArgumentException>(() => _tree.Add(_folder, null, "A"));
            Assert.Throws<InvalidOperationException>(() => _tree.Move(Node("A"), Node("A.B"), -1));
            // A handler that cancels every removal, so Remove throws OperationCanceledException
            // and the subtree stays.
            ObjectCancelEventHandler veto = (s, e) => e.Cancel = true;
            ObjectMgr.ObjectRemoving += veto;
            try
            {
                Assert.Throws<OperationCanceledException>(() => _tree.Remove(Node("A")));
            }
            finally
            {
                ObjectMgr.ObjectRemoving -= veto;
            }
            Assert.Equal("A(B) C", Shown());
            // The undo description is unchanged, so none of the refused edits reached the history.
            Assert.Equal(stUndo, undo.UndoDescription);
        }

        /// <summary>
        /// Frees the tree before the base class closes the projects and deletes the folder.
        /// </summary>
        public override void Dispose()
        {
            _tree.Dispose();
            base.Dispose();
        }
    }
}
