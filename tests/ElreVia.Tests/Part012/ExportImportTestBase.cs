/*
 * Base class for export and import tests: each instance makes a folder of its own, closes every
 * open project, builds Src with nested folders and POUs and Dst with one folder, and records each
 * message shown. Helpers add objects, find them by name and describe a tree as a string, so that a
 * test can compare whole trees after copying. DialogDriver answers modal dialogs from a WinForms
 * timer on the test thread, one handler after another, and closes every open form after 20 seconds
 * or once a handler throws. Dispose undoes the subscriptions and prompt answers, closes the
 * projects and deletes the folder; the "Projects" collection keeps these tests from running at the
 * same time as others in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.POUObject;
using Xunit;

namespace ElreVia.Tests.Part012
{
    /// <summary>A source project Src (F1 { P1, Sub { P2 } }, F2 { P3 }) and a primary project Dst
    /// (Target), each test in a folder of its own; prompts answered by the test.</summary>
    [Collection("Projects")]
    public abstract class ExportImportTestBase : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each test a folder of its own, so the files of one test
        /// never meet those of another.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "ElreVia.Tests.Part012." + Guid.NewGuid().ToString("N"));
        protected readonly IProject Src;
        protected readonly IProject Dst;
        protected readonly List<string> Shown = new List<string>();

        protected ExportImportTestBase()
        {
            Directory.CreateDirectory(Folder);
            // Closing every project first leaves only Src and Dst open, so that the primary
            // project is Dst.
            CloseAll();
            Src = Engine.Instance.Projects.CreateProject(PathOf("src.project"), false);
            Guid f1 = Add(Src, Guid.Empty, new FolderObject(), "F1");
            Add(Src, f1, Pou("P1"), "P1");
            Guid sub = Add(Src, f1, new FolderObject(), "Sub");
            Add(Src, sub, Pou("P2"), "P2");
            Guid f2 = Add(Src, Guid.Empty, new FolderObject(), "F2");
            Add(Src, f2, Pou("P3"), "P3");
            // Dst is created with true and Src with false; the objects of each are added right
            // after creation.
            Dst = Engine.Instance.Projects.CreateProject(PathOf("dst.project"), true);
            Add(Dst, Guid.Empty, new FolderObject(), "Target");
            // Each shown message is recorded as "caption: text" in Shown for the test to check.
            MessageService.MessageShown += OnShown;
        }

        public void Dispose()
        {
            // The handler is removed before the projects close, so messages shown while closing do
            // not end up in Shown.
            MessageService.MessageShown -= OnShown;
            MessageService.BatchAnswer = null;
            MessageService.BatchSelection = null;
            CloseAll();
            // A folder that cannot be deleted is left behind rather than failing the test.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        private void OnShown(string caption, string text) => Shown.Add(caption + ": " + text);

        protected static IObjectManager ObjectMgr => (IObjectManager)ComponentModel.Singleton.Resolve(typeof(IObjectManager), true, false);

        protected string PathOf(string stName) => Path.Combine(Folder, stName);

        /// <summary>
        /// Each object gets a new GUID, which is returned so that it can be passed as the parent of
        /// the next objects.
        /// </summary>
        protected static Guid Add(IProject project, Guid parent, IObject obj, string stName)
            => ObjectMgr.AddObject(project.Handle, parent, Guid.NewGuid(), obj, stName, -1);

        /// <summary>
        /// The name appears in both the declaration and the implementation comment, so Describe can
        /// tell P1, P2 and P3 apart even after a copy is renamed.
        /// </summary>
        private static POU Pou(string stName) => new POU { Declaration = "PROGRAM " + stName + "\nVAR x : INT; END_VAR\n", ImplementationText = "x := x + 1; // " + stName };

        protected static IStructuredView View(IProject project)
            => ((IStructuredViewDeterminator)ComponentModel.Singleton.Resolve(typeof(IStructuredViewDeterminator), true, false))
                .GetStructuredViewForRootObjectType(project.Handle, typeof(FolderObject));

        /// <summary>The node of the top object of that name and the nodes below it, parents first.</summary>
        protected static List<ISVNode> Subtree(IProject project, string stTopName)
        {
            // Collect adds a node before its children, depth first; Single throws when no top
            // node, or more than one, has that name.
            var nodes = new List<ISVNode>();
            void Collect(ISVNode node) { nodes.Add(node); foreach (ISVNode child in node.Children) Collect(child); }
            Collect(View(project).Nodes.Single(n => n.Name == stTopName));
            return nodes;
        }

        /// <summary>The tree under an object (the top for Guid.Empty) as "name{children}" with each
        /// POU's texts, in the order of the children.</summary>
        protected static string Describe(IProject project, Guid parent)
        {
            // Top objects come from the project structure, all others from their parent's
            // SubObjectGuids, both in stored order; with DescribeObject this recurses, so Src
            // gives "F1{P1[...]{},Sub{P2[...]{}}},F2{P3[...]{}}", and an object with no children
            // ends in "{}".
            Guid[] children = parent == Guid.Empty
                ? ObjectMgr.GetProjectStructure(project.Handle).Nodes.Select(n => n.ObjectGuid).ToArray()
                : ObjectMgr.GetMetaObjectStub(project.Handle, parent).SubObjectGuids;
            return string.Join(",", children.Select(g => DescribeObject(project, g)));
        }

        protected static string DescribeObject(IProject project, Guid objectGuid)
        {
            IMetaObject mo = ObjectMgr.GetObjectToRead(project.Handle, objectGuid);
            // Only POUs add "[declaration|implementation]"; folders add nothing between their name
            // and the braces.
            string content = mo.Object is POU pou ? "[" + pou.Declaration + "|" + pou.ImplementationText + "]" : string.Empty;
            return mo.Name + content + "{" + Describe(project, objectGuid) + "}";
        }

        /// <summary>
        /// Looks only at the direct children of parent, or at the top objects for Guid.Empty; it
        /// returns the first match by name, or Guid.Empty when none matches.
        /// </summary>
        protected static Guid Find(IProject project, Guid parent, string stName)
            => (parent == Guid.Empty ? ObjectMgr.GetProjectStructure(project.Handle).Nodes.Select(n => n.ObjectGuid) : ObjectMgr.GetMetaObjectStub(project.Handle, parent).SubObjectGuids)
                .FirstOrDefault(g => ObjectMgr.GetMetaObjectStub(project.Handle, g).Name == stName);

        private static void CloseAll()
        {
            foreach (IProject project in Engine.Instance.Projects.Projects)
                project.Close();
        }

        /// <summary>Answers the dialogs that open while it lives (a WinForms timer of the test's
        /// thread): each handler in turn is offered the open forms until it takes one; after 20
        /// seconds every open form is closed.</summary>
        protected sealed class DialogDriver : IDisposable
        {
            /// <summary>
            /// Handlers are used in order; a handler returns true once it has taken one of the
            /// forms offered to it, and is then removed.
            /// </summary>
            private readonly Queue<Func<Form, bool>> _handlers;
            /// <summary>
            /// A WinForms timer ticks on the thread that pumps messages, so the handlers run while
            /// the test thread sits in a modal dialog's message loop.
            /// </summary>
            private readonly Timer _timer = new Timer { Interval = 100 };
            /// <summary>
            /// The deadline is fixed when the driver is created, not when the first dialog opens.
            /// </summary>
            private readonly DateTime _deadline = DateTime.Now.AddSeconds(20);

            public DialogDriver(params Func<Form, bool>[] handlers)
            {
                _handlers = new Queue<Func<Form, bool>>(handlers);
                _timer.Tick += OnTick;
                _timer.Start();
            }

            public bool Done => _handlers.Count == 0;

            private void OnTick(object sender, EventArgs e)
            {
                // Only visible forms are offered, so hidden forms of earlier tests are skipped.
                Form[] forms = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray();
                // Past the deadline every visible form is closed, so a dialog that no handler
                // takes cannot hold the test for good.
                if (DateTime.Now > _deadline)
                {
                    _timer.Stop();
                    foreach (Form form in forms)
                        form.Close();
                    return;
                }
                try
                {
                    // Any stops at the first form the handler takes, so each tick handles at most
                    // one dialog and the next handler waits for a later tick.
                    if (_handlers.Count > 0 && forms.Any(_handlers.Peek()))
                        _handlers.Dequeue();
                }
                catch (Exception ex)
                {
                    // The failure is kept and the forms closed, so the modal call in the test
                    // returns; Dispose then throws it.
                    _error = ex;
                    _timer.Stop();
                    foreach (Form form in forms)
                        form.Close();
                }
            }

            private Exception _error;

            /// <summary>A handler that failed fails the test.</summary>
            public void Dispose()
            {
                // The timer is disposed first, so no tick runs after the driver ends, even when
                // Dispose then throws.
                _timer.Dispose();
                if (_error != null)
                    throw new InvalidOperationException("A dialog handler failed", _error);
            }

            /// <summary>Types the file into Mono's open-file dialog and presses its Open button (the
            /// dialog must open in the file's folder: see OpenInFolderOf).</summary>
            public static Func<Form, bool> OpenFile(string file) => form =>
            {
                // Mono's file dialog form keeps its FileDialog in a private "owner" field; a form
                // without one is not a file dialog, and the handler returns false to wait for
                // another form.
                if (!(form.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form) is FileDialog dialog))
                    return false;
                var box = (ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                box.Text = file;
                // The Open button is pressed through BeginInvoke, so it runs after this tick's
                // handler has returned, not inside it.
                form.BeginInvoke((Action)(() => typeof(FileDialog).GetMethod("OnClickOpenSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { null, EventArgs.Empty })));
                return true;
            };

            /// <summary>The import's file dialog opens in the folder of this file (the state it
            /// restores).</summary>
            public static void OpenInFolderOf(string file)
                => PELTELOR.ElreVia.Controls.Common.FileDialogHelper.StoreState(new OpenFileDialog { FileName = file }, new Guid("{1E6DC251-05B9-4d24-BC25-757F5A12436A}"));
        }
    }
}
