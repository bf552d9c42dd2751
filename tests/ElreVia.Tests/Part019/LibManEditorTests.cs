/*
 * Drives the library manager editor, its dialogs and its controllers against real projects and a
 * test repository under a temporary folder. The tests check tree rows, texts, stored objects and
 * undo steps. Each test saves and installs its own library projects, builds a project with
 * Dev.Plc.App and a library manager, loads libraries into that manager and then opens the editor
 * through the frame. Modal dialogs are handled by WhenShown: it polls on a timer, runs the test's
 * checks and closes the dialog so that ShowDialog returns. Prompts and file choices are answered
 * through static batch hooks, and private controls are reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Printing;
using PELTELOR.ElreVia.HostProgram;
using PELTELOR.ElreVia.LibManEditor;
using PELTELOR.ElreVia.LibManEditor.AddManagedLibrary;
using PELTELOR.ElreVia.LibManEditor.AddManagedLibrary.BrowserControl;
using PELTELOR.ElreVia.LibManEditor.BrowserControl;
using PELTELOR.ElreVia.LibManEditor.Commands;
using PELTELOR.ElreVia.LibManEditor.LibManCtrl;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.ProjectCompare;
using PELTELOR.ElreVia.ProjectInfoObject;
using Xunit;
using Strings = PELTELOR.ElreVia.LibManEditor.Strings;

namespace ElreVia.Tests.Part019
{
    /// <summary>The library manager editor and its dialogs through their own classes: a repository
    /// of its own (first in the list) with library projects installed, a project with
    /// Dev.Plc.App and a library manager. Windows are shown without blocking and closed.</summary>
    [Collection("Projects")]
    public class LibManEditorTests : IDisposable
    {
        private const string BASE = "Base, 2.0.0.0 (ACME)", UTIL = "Util, 1.0.0.0 (ACME)";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ElreVia.Tests.Part019." + Guid.NewGuid().ToString("N"));
        private readonly ManagedLibraryManager _mgr;
        private readonly IManagedLibraryRepository _repo;
        /// <summary>
        /// Each form shown through Shown is kept here so that Dispose can release it, even when a
        /// test fails before the form is closed.
        /// </summary>
        private readonly List<Form> _forms = new List<Form>();
        /// <summary>
        /// Collects the caption and text of every message shown, because some refusals appear only
        /// as messages.
        /// </summary>
        private readonly List<string> _messages = new List<string>();

        static LibManEditorTests()
        {
            // The static constructor runs before the first instance, so the variable is already
            // set when the constructor creates the ManagedLibraryManager. The folder named here
            // lies outside _folder and is not deleted by Dispose.
            Environment.SetEnvironmentVariable("ELREVIA_LIBRARY_REPOSITORIES", Path.Combine(Path.GetTempPath(), "ElreVia.Tests.Part020.Repositories"));
        }

        public LibManEditorTests()
        {
            Directory.CreateDirectory(_folder);
            // Projects left open by an earlier test are closed before the manager is built, so
            // each test starts with no open projects.
            CloseAll();
            _mgr = new ManagedLibraryManager();
            // Index 0 places the test repository ahead of any others. Its root lies under _folder,
            // so deleting the folder removes the repository's files as well.
            _repo = _mgr.InsertRepository(0, Path.Combine(_folder, "repo"), "Test19");
            // The event is static. Dispose therefore unsubscribes first, since otherwise the event
            // would keep this instance and its message list alive and pass later messages to it.
            MessageService.MessageShown += OnMessage;
        }

        public void Dispose()
        {
            MessageService.MessageShown -= OnMessage;
            // Both batch hooks are static, so they are cleared here to keep one test's canned
            // answers from reaching the next test.
            MessageService.BatchAnswer = null;
            FileDialogHelper.BatchFileNames = null;
            foreach (Form form in _forms)
                form.Dispose();
            // Only repositories rooted under this test's folder are removed. That covers the
            // repository added in the constructor and any location added during the test.
            foreach (IManagedLibraryRepository repository in _mgr.GetAllRepositories().Where(r => r.RootFolder.StartsWith(_folder)))
                _mgr.RemoveRepository(repository, true);
            CloseAll();
            // An IOException from files still in use is ignored, so cleanup never fails the test.
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        private void OnMessage(string stCaption, string stText) => _messages.Add(stCaption + ": " + stText);

        private static void CloseAll()
        {
            foreach (IProject project in Engine.Instance.Projects.Projects)
                project.Close();
        }

        /// <summary>Saves a library project (in the pool its dependencies, in its information the
        /// categories) and installs it.</summary>
        private IManagedLibrary Install(string stTitle, string stVersion, Guid[] categories = null, params string[] dependencies)
            => Install(stTitle, stVersion, categories, null, dependencies);

        /// <summary>The same, the project with a global variable list "Settings" of that declaration.</summary>
        private IManagedLibrary Install(string stTitle, string stVersion, Guid[] categories, string stGlobals, string[] dependencies)
        {
            string stPath = Path.Combine(_folder, stTitle + "_" + stVersion + ".library");
            IProject project = Engine.Instance.Projects.CreateProject(stPath, true);
            var info = new ProjectInformationObject();
            info.SetValue("Title", stTitle);
            info.SetValue("Version", new VersionImpl(new Version(stVersion)));
            info.SetValue("Company", "ACME");
            if (categories != null)
                info.SetValue("LibraryCategoryIds", categories);
            Projects.ObjectManager.AddObject(project.Handle, Guid.Empty, ProjectInformationObject.ObjectGuid, info, "Project Information", -1);
            // A library manager is added at the project root only when dependencies are given.
            // Each dependency is then loaded with an empty application Guid, so it lands in that
            // root-level manager.
            if (dependencies.Length > 0)
            {
                Projects.Add(project.Handle, "LibManObjectFactory", "", "Library Manager");
                foreach (string stDependency in dependencies)
                    new LibraryLoader().LoadLibrary(stDependency, project.Handle, Guid.Empty, false);
            }
            if (stGlobals != null)
                Projects.ObjectManager.AddObject(project.Handle, Guid.Empty, Guid.NewGuid(), new PELTELOR.ElreVia.DUTObject.DUT { Declaration = stGlobals }, "Settings", -1);
            // The project is saved and closed before installation, so InstallLibrary reads the
            // finished file from disk. The returned library lets callers uninstall it again.
            project.Save();
            project.Close();
            return _mgr.InstallLibrary(_repo, stPath, false);
        }

        /// <summary>A project with Dev.Plc.App and its library manager; returns the handle, the
        /// application and the library manager.</summary>
        private (int, Guid, Guid) MakeProject(string stName = "p.project")
        {
            // Each object is added under the path of the object before it, Dev, then Dev.Plc, then
            // Dev.Plc.App, and the library manager goes below the application.
            IProject project = Projects.OpenOrCreate(Path.Combine(_folder, stName));
            Projects.Add(project.Handle, "Device", "", "Dev");
            Projects.Add(project.Handle, "PlcLogic", "Dev", "Plc");
            Guid app = Projects.Add(project.Handle, "ApplicationObject", "Dev.Plc", "App");
            Guid libMan = Projects.Add(project.Handle, "LibManObjectFactory", "Dev.Plc.App", "Library Manager");
            return (project.Handle, app, libMan);
        }

        /// <summary>
        /// Reads the object without taking it for modification, so repeated reads after undo or
        /// SetObject show the stored state.
        /// </summary>
        private static ILibManObject9 Read(int nHandle, Guid objectGuid) => (ILibManObject9)Projects.ObjectManager.GetObjectToRead(nHandle, objectGuid).Object;

        private T Shown<T>(T control) where T : Control
        {
            // A Form is shown as it is; any other control is put into a new 700 by 600 form and
            // docked to fill it.
            Form form = control as Form ?? new Form { Size = new System.Drawing.Size(700, 600), Controls = { control } };
            control.Dock = control is Form ? DockStyle.None : DockStyle.Fill;
            _forms.Add(form);
            form.Show();
            // DoEvents lets the new form lay out and paint before the test inspects it.
            Application.DoEvents();
            return control;
        }

        /// <summary>Opens the library manager as a double-click in the project tree does: through the
        /// frame and the editor view factories.</summary>
        private LibManControl OpenEditor(int nHandle, Guid libMan)
        {
            IMetaObjectStub mos = Projects.ObjectManager.GetMetaObjectStub(nHandle, libMan);
            // The frame chooses the editor factory, and the cast throws if the view it returns is
            // not a LibManControl.
            return Shown((LibManControl)Engine.Instance.Frame.OpenEditorView(mos, Guid.Empty, null));
        }

        /// <summary>
        /// Reads a private instance field by name. GetField does not find private fields declared
        /// in a base class, so the call needs the field on the runtime type itself; otherwise it
        /// returns null and GetValue throws a NullReferenceException.
        /// </summary>
        private static T Field<T>(object obj, string stName) => (T)obj.GetType().GetField(stName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);

        /// <summary>
        /// Calls a private handler as if the object had raised its own event, with the (sender,
        /// EventArgs) signature that the handlers share.
        /// </summary>
        private static void Invoke(object obj, string stMethod) => obj.GetType().GetMethod(stMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(obj, new object[] { obj, EventArgs.Empty });

        /// <summary>
        /// The top-level model nodes are the children of the sentinel root, taken in order by
        /// index.
        /// </summary>
        private static IEnumerable<ITreeTableNode> Roots(ITreeTableModel model) => Enumerable.Range(0, model.Sentinel.ChildCount).Select(model.Sentinel.GetChild);

        private static LibraryTreeNode[] TopNodes(LibManControl editor)
        {
            // Pane 0 is the library tree. Its view nodes are mapped back to the model nodes that
            // carry the library data.
            var tree = (TreeTableView)editor.Panes[0];
            return tree.Nodes.Select(n => (LibraryTreeNode)tree.GetModelNode(n)).ToArray();
        }

        private static LibraryTreeNode Selected(LibManControl editor)
        {
            var tree = (TreeTableView)editor.Panes[0];
            // Single throws unless exactly one node is selected, so this helper also checks the
            // selection.
            return tree.SelectedNodes.Select(n => (LibraryTreeNode)tree.GetModelNode(n)).Single();
        }

        /// <summary>
        /// Column 0 holds a LibraryTreeNodeData whose Info carries the node text, display name,
        /// state and error state.
        /// </summary>
        private static LibraryInfo Info(LibraryTreeNode node) => ((LibraryTreeNodeData)node.GetValue(0)).Info;

        /// <summary>Closes the next dialog of the type once it is shown (so that ShowDialog returns),
        /// after handing it to the check.</summary>
        private static void WhenShown<T>(Action<T> check) where T : Form
        {
            // This Windows Forms timer ticks through the message loop that ShowDialog runs, so the
            // test can reach the modal dialog while the call that opened it is still blocked. On
            // each 50 ms tick it looks for an open modal form of the type and waits for the next
            // tick if there is none yet.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Modal);
                if (dialog == null)
                    return;
                // The timer is disposed before the check runs, so a slow or throwing check cannot
                // fire it twice. A nested WhenShown inside a check starts a timer of its own.
                timer.Dispose();
                check(dialog);
                // A check may set DialogResult before this Close, as the properties test does, so
                // that the caller sees OK.
                dialog.Close();
            };
            timer.Start();
        }

        /// <summary>
        /// A minimal signature that only names a function block and the library path it comes from,
        /// used as a navigation target. All its other members return empty or fixed values.
        /// </summary>
        private class Signature : ISignature
        {
            public Signature(string stLibraryPath, string stName) { LibraryPath = stLibraryPath; OrgName = Name = stName; }
            public string Name { get; }
            public string OrgName { get; }
            public string LibraryPath { get; }
            public Guid ObjectGuid { get; } = Guid.NewGuid();
            public IVariable[] Inputs => new IVariable[0];
            public IVariable[] All => new IVariable[0];
            public IVariable this[string stName] => null;
            public int Id => 1;
            public Operator POUType => Operator.FunctionBlock;
            public Guid ParentObjectGuid => Guid.Empty;
            public bool GetFlag(SignatureFlag flag) => false;
            public bool HasAttribute(string stAttribute) => false;
            public string GetAttributeValue(string stAttribute) => null;
            public int ParentSignatureId => -1;
            public IDataLocation FPDataLocation => null;
        }

        [Fact]
        public void EditorShowsLibrariesAndPlaceholders_SelectionShowsContents_BackForward_Print()
        {
            // Base is installed first so that Util's dependency on BASE can be loaded while the
            // Util project is being built.
            Install("Base", "2.0.0.0");
            Install("Util", "1.0.0.0", null, BASE);
            (int nHandle, Guid app, Guid libMan) = MakeProject();
            var loader = new LibraryLoader();
            loader.LoadLibrary(UTIL, nHandle, app, false);
            // Missing is never installed, so its node stays unavailable and is marked with an
            // error.
            loader.LoadLibrary("Missing, 1.0.0.0 (ACME)", nHandle, app, false);
            loader.LoadPlaceholderLibrary("BasePh", BASE, nHandle, app, Guid.Empty, false);
            IMetaObject mo = Projects.ObjectManager.GetObjectToModify(nHandle, libMan);
            ((ILibManObject5)mo.Object).PlaceholderRedirection.SetRedirectedPlaceholderResolution("BasePh", BASE);
            Projects.ObjectManager.SetObject(mo, true);

            LibManControl editor = OpenEditor(nHandle, libMan);
            Assert.EndsWith("Library Manager", editor.Caption);
            Assert.Contains("Dev.Plc.App", Field<CaptionStyleHintPanel>(editor, "_hintPanel").HintText);
            LibraryTreeNode[] nodes = TopNodes(editor);
            // The nodes do not come in load order (Util, Missing, BasePh); they come in the order
            // of their texts. A placeholder shows as its name = its resolution.
            Assert.Equal(new[] { "BasePh = " + BASE, "Missing, 1.0.0.0 (ACME)", UTIL }, nodes.Select(n => Info(n).NodeText));
            Assert.Equal(new[] { LibraryState.Available, LibraryState.Unavailable, LibraryState.Available }, nodes.Select(n => Info(n).State).ToArray());
            Assert.Equal(LibraryErrorState.Error, Info(nodes[1]).ErrorState);
            // Column 2 of a library node holds the version without name or company.
            Assert.Equal("1.0.0.0", nodes[2].GetValue(2));
            Assert.Contains(Strings.ExplicitlyRedirected, nodes[0].GetToolTipText(2));
            Assert.Equal(BASE + "\r\n" + Strings.IconExplanationSourceLibrary, nodes[0].GetToolTipText(0));
            // Util's one child is its dependency Base.
            Assert.Equal(new[] { BASE }, Enumerable.Range(0, nodes[2].ChildCount).Select(i => nodes[2].GetChild(i)).Select(n => Info((LibraryTreeNode)n).DisplayName));

            // selecting a library shows its contents
            editor.SetSelectedNodes(new[] { nodes[2].ItemId });
            var contents = Field<LibraryContentsControl>(editor, "_contentsControl");
            Assert.Contains(Strings.DetailsTitle + ": Util", contents.DetailsText);
            Assert.Contains(Strings.DetailsDependencies + ": " + BASE, contents.DetailsText);
            Assert.True(Field<ToolStripButton>(editor, "_deleteButton").Enabled);

            // navigation into the dependency Base, then back and forward; a navigation after Back is recorded again
            var back = Field<ToolStripButton>(editor, "_NavigateBackButton");
            var forward = Field<ToolStripButton>(editor, "_NavigateForwardButton");
            // NavigateTo selects the library given by the signature's LibraryPath and records a
            // step, so after two calls Back is enabled.
            editor.NavigateTo(new Signature(BASE, "FB_Base"));
            Assert.Equal(BASE, Info(Selected(editor)).DisplayName);
            editor.NavigateTo(new Signature(UTIL, "FB_Util"));
            Assert.True(back.Enabled);
            back.PerformClick();
            Assert.Equal(BASE, Info(Selected(editor)).DisplayName);
            Assert.True(forward.Enabled);
            forward.PerformClick();
            Assert.Equal(UTIL, Info(Selected(editor)).DisplayName);
            back.PerformClick();
            // A navigation after Back drops the forward history, so Forward turns disabled while
            // Back stays enabled.
            editor.NavigateTo(new Signature(UTIL, "FB_Other"));
            Assert.True(back.Enabled);
            Assert.False(forward.Enabled);

            // print
            IPrintPainter painter = editor.CreatePrintPainter(0, 0);
            Assert.Equal(5, ((LibManPrintPainter)painter).LineCount);
            // WritePages writes the painter's pages as files below the given folder. A single page
            // with content is expected.
            string[] pages = PrintHelper.WritePages(painter, Path.Combine(_folder, "print"));
            Assert.Single(pages);
            Assert.True(new FileInfo(pages[0]).Length > 0);
        }

        /// <summary>A library Blocks (the version given) with FB_Base and FB_User (whose input fb is an
        /// FB_Base) in the folder F, installed from source or compiled.</summary>
        private void InstallBlocks(string stVersion, bool bCompiled)
        {
            string stPath = Path.Combine(_folder, "Blocks_" + stVersion + ".library");
            IProject project = Engine.Instance.Projects.CreateProject(stPath, true);
            var info = new ProjectInformationObject();
            info.SetValue("Title", "Blocks");
            info.SetValue("Version", new VersionImpl(new Version(stVersion)));
            info.SetValue("Company", "ACME");
            Projects.ObjectManager.AddObject(project.Handle, Guid.Empty, ProjectInformationObject.ObjectGuid, info, "Project Information", -1);
            Projects.Add(project.Handle, "FolderObject", "", "F");
            // FB_Base has one input and one output. FB_User's input fb has the type FB_Base, and
            // its input n starts at 3.
            foreach (string stDeclaration in new[] { "FUNCTION_BLOCK FB_Base\nVAR_INPUT\n\txIn : BOOL;\nEND_VAR\nVAR_OUTPUT\n\txOut : BOOL;\nEND_VAR\n",
                "FUNCTION_BLOCK FB_User\nVAR_INPUT\n\tfb : FB_Base;\n\tn : INT := 3;\nEND_VAR\n" })
            {
                // The POU name is the second token of its declaration: splitting "FUNCTION_BLOCK
                // FB_Base\n..." on space and newline gives FB_Base at index 1.
                Guid pou = Projects.Add(project.Handle, "POU", "F", stDeclaration.Split(' ', '\n')[1]);
                // The POU is created empty, and its declaration is set on a copy taken for
                // modification and written back with SetObject.
                IMetaObject mo = Projects.ObjectManager.GetObjectToModify(project.Handle, pou);
                ((PELTELOR.ElreVia.POUObject.POU)mo.Object).Declaration = stDeclaration;
                Projects.ObjectManager.SetObject(mo, true);
            }
            project.Save();
            if (bCompiled)
                _mgr.SavePrimaryProjectAsCompiledLibrary(stPath = Path.ChangeExtension(stPath, "compiled-library"));
            project.Close();
            _mgr.InstallLibrary(_repo, stPath, false);
        }

        private static void UserSelects(LibraryContentsControl contents, string stName)
        {
            var navigator = Field<TreeView>(contents, "_navigator");
            navigator.SelectedNode = AllTreeNodes(navigator.Nodes).Single(n => n.Text == stName);
            // Setting SelectedNode is followed by a direct call of the handler with ByMouse as the
            // action, the value a mouse click would carry.
            contents.GetType().GetMethod("OnNavigatorAfterSelect", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(contents, new object[] { navigator, new TreeViewEventArgs(navigator.SelectedNode, TreeViewAction.ByMouse) });
        }

        /// <summary>
        /// Flattens the tree depth-first, with each node followed by all of its descendants.
        /// </summary>
        private static IEnumerable<TreeNode> AllTreeNodes(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(AllTreeNodes(n.Nodes)));

        [Fact]
        public void ContentsOfSourceAndCompiledLibraries_InputsOutputsPreviewDocumentation_BackForward()
        {
            const string BLOCKS1 = "Blocks, 1.0.0.0 (ACME)", BLOCKS2 = "Blocks, 2.0.0.0 (ACME)";
            InstallBlocks("1.0.0.0", false);
            InstallBlocks("2.0.0.0", true);
            (int nHandle, Guid app, Guid libMan) = MakeProject();
            // Both versions of Blocks are loaded into the same application, one from source and
            // one compiled.
            new LibraryLoader().LoadLibrary(BLOCKS1, nHandle, app, false);
            new LibraryLoader().LoadLibrary(BLOCKS2, nHandle, app, false);
            LibManControl editor = OpenEditor(nHandle, libMan);
            var contents = Field<LibraryContentsControl>(editor, "_contentsControl");
            var navigator = Field<TreeView>(contents, "_navigator");
            // Walking the top nodes in reverse ends on the first one, Blocks 1.0, which stays
            // selected. For both libraries the navigator lists the same four objects.
            foreach (LibraryTreeNode node in Enumerable.Reverse(TopNodes(editor)))
            {
                editor.SetSelectedNodes(new[] { node.ItemId });
                // The names are sorted before the comparison, so the navigator's own order does
                // not matter.
                Assert.Equal(new[] { "F", "FB_Base", "FB_User", "Project Information" }, contents.NavigatorNames.OrderBy(n => n));
            }
            Assert.Equal(BLOCKS1, Info(Selected(editor)).DisplayName);

            // the inputs and outputs of FB_User, the preview, the link to the type FB_Base
            UserSelects(contents, "FB_User");
            // The inputs form the only root group. Each row joins its non-empty cells among the
            // first three columns: fb has no initial value and gives "fb | FB_Base", while n gives
            // "n | INT | 3".
            ITreeTableNode inputs = Roots(contents.InputsOutputs.TableModel).Single();
            Assert.Equal(new[] { "fb | FB_Base", "n | INT | 3" }, Enumerable.Range(0, inputs.ChildCount)
                .Select(i => string.Join(" | ", Enumerable.Range(0, 3).Select(c => inputs.GetChild(i).GetValue(c)).Where(v => !string.IsNullOrEmpty((string)v)))));
            // The caption names the block and offers the type FB_Base as a link. The run of spaces
            // is part of the expected text.
            Assert.Equal("FB_User    " + Strings.CaptionTypes + " FB_Base", contents.InputsOutputs.Caption.Text);
            var preview = Field<Panel>(contents, "_graphicalView");
            using (var bitmap = new System.Drawing.Bitmap(300, 200))
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                // The preview is painted into a 300 by 200 bitmap. Pixel (20,20) differing from
                // the corner pixel (0,0) shows that something was drawn inside.
                Field<GraphicalViewPainter>(contents, "_painter").Paint(preview, new PaintEventArgs(graphics, new System.Drawing.Rectangle(0, 0, 300, 200)));
                Assert.NotEqual(bitmap.GetPixel(20, 20), bitmap.GetPixel(0, 0));
            }
            LinkLabel caption = contents.InputsOutputs.Caption;
            // Calling the protected OnLinkClicked follows the caption's first link. That moves the
            // navigator to FB_Base and shows its groups, whose first rows are xIn and xOut.
            caption.GetType().GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(caption, new object[] { new LinkLabelLinkClickedEventArgs(caption.Links[0]) });
            Assert.Equal("FB_Base", navigator.SelectedNode.Text);
            Assert.Equal(new[] { "xIn", "xOut" }, Roots(contents.InputsOutputs.TableModel).Select(group => group.GetChild(0).GetValue(0)));

            // Back and Forward go through the objects navigated to
            var back = Field<ToolStripButton>(editor, "_NavigateBackButton");
            var forward = Field<ToolStripButton>(editor, "_NavigateForwardButton");
            Assert.NotNull(back.Image);
            // Back returns to FB_User and Forward leads again to FB_Base, which shows that
            // following the link was recorded as a navigation step.
            back.PerformClick();
            Assert.Equal("FB_User", navigator.SelectedNode.Text);
            forward.PerformClick();
            Assert.Equal("FB_Base", navigator.SelectedNode.Text);

            // the documentation of the library, from the provider's folder
            string stRoot = PELTELOR.ElreVia.Core.Components.ComponentManager.Singleton.RootFolder;
            Directory.CreateDirectory(Path.Combine(_folder, "Settings"));
            // The path ../LibDoc is taken relative to Settings, which gives _folder/LibDoc. Below
            // it the documentation lies under company, title, version and Default.
            File.WriteAllText(Path.Combine(_folder, "Settings", "RepositoryLocations.ini"), "[Default]\nLibrary Documentation=../LibDoc\n");
            string stDoc = Path.Combine(_folder, "LibDoc", "ACME", "Blocks", "1.0.0.0", "Default");
            Directory.CreateDirectory(Path.Combine(stDoc, "pages"));
            // The manifest gives the library version and the location of the index page, relative
            // to the manifest's folder.
            File.WriteAllText(Path.Combine(stDoc, "manifest.json"), "{\"library\":{\"version\":\"1.0.0.0\"},\"inventory\":{\"label\":{\"index\":{\"location\":\"pages/index.html\"}}}}");
            File.WriteAllText(Path.Combine(stDoc, "pages", "index.html"), "<html><body><h1>Blocks</h1><p>Basic blocks.</p></body></html>");
            PELTELOR.ElreVia.Core.Components.ComponentManager.Singleton.RootFolder = _folder;
            FieldInfo location = typeof(DocumentationProvider).GetField("s_stRepositoryLocation", BindingFlags.NonPublic | BindingFlags.Static);
            // The static field is cleared so that no location read earlier survives. Finally
            // clears it again, so later tests do not keep pointing at the test folder.
            location.SetValue(null, null);
            try
            {
                // With no navigator node selected, the documentation tab is expected to show the
                // library's own index page, starting with its file path.
                navigator.SelectedNode = null;
                var tabs = Field<TabControl>(contents, "_tabs");
                tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(p => p.Text == Strings.TabDocumentation);
                Assert.StartsWith(Path.Combine(stDoc, "pages", "index.html"), contents.DocumentationText);
                Assert.Contains("Basic blocks.", contents.DocumentationText);
            }
            finally
            {
                PELTELOR.ElreVia.Core.Components.ComponentManager.Singleton.RootFolder = stRoot;
                location.SetValue(null, null);
            }
        }

        [Fact]
        public void AddDialogListsFilteredLibraries_AddDeleteUndoRedo()
        {
            Guid target = Guid.NewGuid(), utilities = Guid.NewGuid();
            Directory.CreateDirectory(_repo.RootFolder);
            // The categories file names two fresh Guids. Util gets Utilities, Io gets Target, and
            // Base has no category.
            File.WriteAllText(Path.Combine(_repo.RootFolder, "LibraryCategories.xml"),
                "<Categories><Category Id=\"" + target + "\" Name=\"Target\"/><Category Id=\"" + utilities + "\" Name=\"Utilities\"/></Categories>");
            Install("Base", "2.0.0.0");
            Install("Util", "1.0.0.0", new[] { utilities }, BASE);
            Install("Io", "3.0.0.0", new[] { target });
            (int nHandle, Guid app, Guid _) = MakeProject();
            // A library manager at the project root, outside any device, serves as the pool. The
            // editor opened on it starts with no nodes.
            Guid pool = Projects.Add(nHandle, "LibManObjectFactory", "", "Pool");
            LibManControl editor = OpenEditor(nHandle, pool);
            Assert.Empty(TopNodes(editor));

            // the add dialog: outside a device the Target category is hidden, in all three views
            var dialog = Shown(new AddManagedLibraryDialog(nHandle, pool));
            var view = Field<TreeTableView>(dialog.Browser, "_resultView");
            var search = Field<ToolStripTextBox>(dialog.Browser, "_fullTextSearchTextBox");
            // the search box takes the width the strip's other items leave free
            Assert.Equal(search.Owner.DisplayRectangle.Width, search.Owner.Items.Cast<ToolStripItem>().Sum(i => i.Width + i.Margin.Horizontal));
            // Io is hidden along with its Target category, which leaves Utilities and
            // Miscellaneous, the group that holds Base because Base has no category.
            Assert.Equal(new[] { "Utilities", "Miscellaneous" }, Roots(view.Model).Select(n => n.GetValue(0)));
            Assert.Equal(new[] { "Base, 2.0.0.0" }, Enumerable.Range(0, Roots(view.Model).Last().ChildCount).Select(i => Roots(view.Model).Last().GetChild(i).GetValue(0)));
            Field<ToolStripButton>(dialog.Browser, "_listViewButton").PerformClick();
            // The list view drops the groups and shows each library without its company.
            Assert.Equal(new[] { "Base, 2.0.0.0", "Util, 1.0.0.0" }, Roots(view.Model).Select(n => n.GetValue(0)));
            Field<ToolStripTextBox>(dialog.Browser, "_fullTextSearchTextBox").Text = "Io";
            // Io itself stays hidden, and the search ignores case: "Io" matches the "io" in
            // Project Information inside Base and inside Util, one root each.
            Assert.Equal(new[] { "Project Information", "Project Information" }, Roots(view.Model).Select(n => n.GetChild(0).GetValue(0)));
            Field<ToolStripTextBox>(dialog.Browser, "_fullTextSearchTextBox").Text = "util";
            // Lower-case "util" finds Util alone, again regardless of case.
            ITreeTableNode found = Roots(view.Model).Single();
            // OK stays disabled until a result row is selected.
            Assert.False(Field<Button>(dialog, "_okButton").Enabled);
            view.GetViewNode(found).Selected = true;
            Assert.True(Field<Button>(dialog, "_okButton").Enabled);
            Field<Button>(dialog, "_okButton").PerformClick();
            Assert.Equal(DialogResult.OK, dialog.DialogResult);
            Assert.Equal(UTIL, ((AddLibraryInfo)dialog.AddResult.Single()).Library);

            // adding what the dialog chose (and a placeholder) shows it in the tree, selected
            editor.LibManViewListener.AddNewLibraries(null, dialog.AddResult);
            Assert.Equal(UTIL, Info(Selected(editor)).NodeText);
            // the added library is loaded for the language model
            Assert.Contains(Engine.Instance.Projects.Projects, p => p.HasAttribute(ProjectAttributes.ProvidesLanguageModel) && p.Path.EndsWith("Util_1.0.0.0.library"));
            editor.LibManViewListener.AddNewLibraries(null, new[] { new AddPlaceholderInfo("BasePh", BASE, null, null) });
            Assert.Equal(new[] { "BasePh = " + BASE, UTIL }, TopNodes(editor).Select(n => Info(n).NodeText));
            // The placeholder adds Base as well, so the pool's libraries carry the namespaces Base
            // and Util.
            Assert.Equal(new[] { "Base", "Util" }, Read(nHandle, pool).GetAllLibraries(false).Select(i => i.Namespace).OrderBy(n => n));

            // delete after the prompt; undo and redo restore each step
            long nUtilId = TopNodes(editor)[1].ItemId;
            editor.SetSelectedNodes(new[] { nUtilId });
            // The prompt is answered No the first time, so nothing is deleted. Answered Yes the
            // second time, Util is deleted and only the placeholder remains.
            MessageService.BatchAnswer = (stMessage, choice) => PromptResult.No;
            editor.LibManViewListener.Delete();
            Assert.Equal(2, TopNodes(editor).Length);
            MessageService.BatchAnswer = (stMessage, choice) => PromptResult.Yes;
            editor.LibManViewListener.Delete();
            Assert.Equal(new[] { "BasePh = " + BASE }, TopNodes(editor).Select(n => Info(n).NodeText));
            IUndoManager undo = Projects.ObjectManager.GetUndoManager(nHandle);
            // Undo brings Util back with its former Id, and Redo deletes it again. The steps so
            // far are add Util, add placeholder, delete.
            undo.Undo();
            Assert.Equal(new[] { nUtilId }, Read(nHandle, pool).GetAllLibraries(false).Where(i => i.Name == UTIL).Select(i => i.Id));
            Assert.Equal(2, TopNodes(editor).Length);
            undo.Redo();
            Assert.Single(TopNodes(editor));
            // Two more Undos step back over the delete and over the placeholder add, which leaves
            // only Util.
            undo.Undo();
            undo.Undo();
            Assert.Equal(new[] { UTIL }, TopNodes(editor).Select(n => Info(n).NodeText));
            // A third Undo removes the first add and leaves the pool empty, and Redo brings Util
            // back.
            undo.Undo();
            Assert.Empty(Read(nHandle, pool).GetAllLibraries(false));
            undo.Redo();
            Assert.Equal(new[] { UTIL }, TopNodes(editor).Select(n => Info(n).NodeText));
        }

        [Fact]
        public void RepositoryDialog_InstallDetailsDependenciesUninstallLocations_NonLibraryRefused()
        {
            Install("Base", "2.0.0.0");
            string stUtil = Path.Combine(_folder, "Util_1.0.0.0.library");
            // Util is uninstalled right after installation, so only its saved file in _folder
            // remains for the install button to pick.
            _mgr.UninstallLibrary(_repo, Install("Util", "1.0.0.0", null, BASE));
            // opening, the dialog checks the repositories and deletes a corrupt library after the prompt
            string stCorrupt = Path.Combine(_repo.RootFolder, "ACME", "Broken", "1.0.0.0");
            Directory.CreateDirectory(stCorrupt);
            File.WriteAllText(Path.Combine(stCorrupt, "Broken.library"), "x");
            MessageService.BatchAnswer = (stMessage, choice) => stMessage.Contains("Broken.library") ? PromptResult.Yes : (PromptResult?)null;
            var dialog = Shown(new LibraryRepositoryDialog());
            // The check runs while the dialog opens, so the corrupt version folder is already gone
            // once Shown returns.
            Assert.False(Directory.Exists(stCorrupt));
            var combo = Field<ComboBox>(dialog, "_locationComboBox");
            combo.SelectedItem = _repo;
            var browser = Field<LibraryBrowserControl>(dialog, "_browser");
            browser.GetDisplayedLibraries(out IManagedLibrary[] shown, out _);
            // Only Base is displayed, because Util was uninstalled.
            Assert.Equal(new[] { BASE }, shown.Select(l => l.DisplayName));

            // grouped by category; the companies to choose from; no expert mode without simple mode
            var groupByCategory = Field<ToolStripButton>(browser, "_groupByCategoryButton");
            groupByCategory.PerformClick();
            Assert.Equal(new[] { Strings.CategoryMiscellaneous + "/Base" }, Roots(Field<TreeTableView>(browser, "_view").Model).Select(n => n.GetValue(0) + "/" + n.GetChild(0).GetValue(0)));
            var companies = Field<ToolStripComboBox>(browser, "_companyComboBox");
            Assert.Equal(new[] { Strings.AllCompanies, "ACME" }, companies.Items.Cast<string>());
            groupByCategory.PerformClick();
            Assert.False(Field<ToolStripButton>(browser, "_expertModeButton").Visible);

            // install: the chosen file goes into the selected repository and is selected
            FileDialogHelper.BatchFileNames = d => new[] { stUtil };
            Invoke(dialog, "OnInstallButtonClick");
            Assert.Equal(new[] { UTIL }, browser.SelectedDisplayNames);
            Assert.NotNull(_mgr.FindLibrary(UTIL, out IManagedLibraryRepository repo));
            Assert.Same(_repo, repo);
            Assert.True(Field<Button>(dialog, "_uninstallButton").Enabled);

            // details and dependencies of the selected library
            string[] details = null, dependencies = null;
            // The check copies the details as key=value pairs while the dialog is still open. The
            // array is read after the handler returns.
            WhenShown<ManagedLibraryDetailsDialog>(d => details = d.Details.Select(p => p.Key + "=" + p.Value).ToArray());
            Invoke(dialog, "OnDetailsButtonClick");
            Assert.Contains(Strings.DetailsTitle + "=Util", details);
            Assert.Contains(Strings.DetailsRepository + "=Test19", details);
            WhenShown<ManagedLibraryDependenciesDialog>(d => dependencies = d.Rows.ToArray());
            Invoke(dialog, "OnDependenciesButtonClick");
            Assert.Equal(new[] { BASE }, dependencies);

            // a file that is no library is refused with the reason; nothing is installed
            string stText = Path.Combine(_folder, "readme.txt");
            File.WriteAllText(stText, "text");
            FileDialogHelper.BatchFileNames = d => new[] { stText };
            Invoke(dialog, "OnInstallButtonClick");
            // The refusal appears only as an Error message that starts with the file path. The
            // repository still holds two libraries, Base and Util.
            Assert.Contains(_messages, m => m.StartsWith("Error: " + stText));
            Assert.Equal(2, _mgr.GetLibraryCount(_repo));

            // uninstall after the prompt
            browser.SetSelectedLibraries(new[] { _mgr.FindLibrary(UTIL, out _) }, new[] { _repo }, true);
            MessageService.BatchAnswer = (stMessage, choice) => PromptResult.Yes;
            Invoke(dialog, "OnUninstallButtonClick");
            Assert.Null(_mgr.FindLibrary(UTIL, out _));
            browser.GetDisplayedLibraries(out shown, out _);
            Assert.Equal(new[] { BASE }, shown.Select(l => l.DisplayName));

            // repository locations: add one, it is offered; remove it again
            var locations = new EditRepositoryLocationsDialog();
            IManagedLibraryRepository added = locations.AddLocation("Second", Path.Combine(_folder, "second"));
            Assert.True(Directory.Exists(added.RootFolder));
            Assert.Contains(added, _mgr.GetAllRepositories());
            locations.RemoveLocation(added);
            Assert.DoesNotContain(added, _mgr.GetAllRepositories());
            locations.Dispose();

            // the Tools menu command opens the same dialog
            bool bOpened = false;
            // ExecuteBatch opens the repository dialog modally, so the check has to be armed
            // first; it records that the dialog appeared and closes it.
            WhenShown<LibraryRepositoryDialog>(d => bOpened = true);
            var command = new LibraryRepositoryCommand();
            Assert.Equal(ToolsCommandCategory.TypeGuid, command.Category);
            command.ExecuteBatch(new string[0]);
            Assert.True(bOpened);
        }

        [Fact]
        public void ComparerTellsEqualFromDifferent_DiffViewerShowsTheDifference()
        {
            Install("Base", "2.0.0.0");
            (int nLeft, Guid appLeft, Guid left) = MakeProject("left.project");
            // The same Base library goes into the application's manager and into a root-level
            // pool, so the two managers start out equal.
            new LibraryLoader().LoadLibrary(BASE, nLeft, appLeft, false);
            Guid right = Projects.Add(nLeft, "LibManObjectFactory", "", "Pool");
            new LibraryLoader().LoadLibrary(BASE, nLeft, Guid.Empty, false);

            // The comparer is created through the component model instead of with new.
            var comparer = (IObjectComparer)PELTELOR.ElreVia.Core.ComponentModel.ComponentModel.Singleton.CreateInstance(typeof(LibManObjectComparer));
            Assert.True(comparer.AcceptsObjectType(typeof(LibManObject), null));
            Assert.True(comparer.CheckEquality(Read(nLeft, left), Read(nLeft, right), false, false, false));

            IMetaObject mo = Projects.ObjectManager.GetObjectToModify(nLeft, right);
            ((ILibManObject)mo.Object)[0].Namespace = "Other";
            Projects.ObjectManager.SetObject(mo, true);
            Assert.False(comparer.CheckEquality(Read(nLeft, left), Read(nLeft, right), false, false, false));

            mo = Projects.ObjectManager.GetObjectToModify(nLeft, right);
            var lmo = (ILibManObject)mo.Object;
            // The item is replaced by Base 2.1 under the namespace Base, which differs from the
            // stored namespace and from the left side's version.
            lmo.Remove(lmo[0]);
            lmo.Add(new ManagedLibManItem("Base, 2.1.0.0 (ACME)") { Namespace = "Base" });
            Projects.ObjectManager.SetObject(mo, true);
            Assert.False(comparer.CheckEquality(Read(nLeft, left), Read(nLeft, right), false, false, false));

            var factory = new LibManDiffViewerFactory();
            Assert.True(factory.AcceptsObjectType(typeof(LibManObject), new Type[0]));
            var viewer = (DiffGenericViewer)factory.Create(nLeft, left, nLeft, right, false, false, false, "App", "Pool");
            // The viewer counts the removed item and the added item as two differences. Column 1
            // of each row holds the library name, the left one first.
            Assert.Equal(2, viewer.DifferenceCount);
            Assert.Equal(new[] { "Base, 2.0.0.0 (ACME)", "Base, 2.1.0.0 (ACME)" }, ((ListView)viewer.Control).Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
        }

        [Fact]
        public void HostComparesTheOpenProjectWithAnotherFile()
        {
            Install("Base", "2.0.0.0");
            (int nHandle, Guid app, Guid _) = MakeProject("left.project");
            // The project is saved before it is copied, so right.project holds the state without
            // Base and without the Extra folder.
            Engine.Instance.Projects.PrimaryProject.Save();
            string stRight = Path.Combine(_folder, "right.project");
            File.Copy(Path.Combine(_folder, "left.project"), stRight);
            new LibraryLoader().LoadLibrary(BASE, nHandle, app, false);
            Projects.Add(nHandle, "FolderObject", "", "Extra");

            // Console output is redirected to capture the comparison and restored in finally, even
            // if Run throws.
            TextWriter saved = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Assert.Equal(0, Program.Run(new[] { "--compare", stRight }));
            }
            finally
            {
                Console.SetOut(saved);
            }
            string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // "<>" marks an object that differs and "<" marks one that exists only in the open
            // project. The library manager's line is followed by an indented row for Base.
            Assert.Equal(new[] { "<> Dev.Plc.App.Library Manager (LibManObject)", "      <> | " + BASE + " | Namespace: Base | ", "<  Extra (FolderObject)" }, lines.Take(3));
            Assert.StartsWith("2 difference(s)", lines[3]);
            // The compared file is not left open as a project.
            Assert.DoesNotContain(Engine.Instance.Projects.Projects, p => p.Path == stRight);

            // the window: File > Compare with Project... opens a tab; a differing object shows its diff view
            FileDialogHelper.BatchFileNames = d => new[] { stRight };
            using (var window = new MainWindow())
            {
                try
                {
                    window.Show();
                    window.GetMenu("File").DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == "Compare with Project...").PerformClick();
                    var split = (SplitContainer)window.Documents.SelectedTab.Controls[0];
                    var list = (ListView)split.Panel1.Controls[0];
                    list.Items.Cast<ListViewItem>().First(i => i.Text == "<>").Selected = true;
                    Assert.Equal(BASE, ((ListView)split.Panel2.Controls[0]).Items[0].SubItems[1].Text);
                }
                finally
                {
                    // The static ShowView hook is reset after the window has been used, so no
                    // window handling is left in place for later tests.
                    Frame.ShowView = null;
                }
            }
        }

        [Fact]
        public void BatchArgumentsRoundTrip_TooFewOrTooManyAreRefused()
        {
            AbstractAddInfo[] infos = { new AddLibraryInfo(UTIL, "U"), new AddPlaceholderInfo("BasePh", BASE, null, "Server") };
            // Each info becomes its type name followed by its values, e.g. "AddLibraryInfo", UTIL,
            // "U". Null values become empty strings, so the list holds no nulls.
            string[] arguments = infos.SelectMany(i => i.CreateBatchArguments()).Select(a => a ?? "").ToArray();
            string[] command = { "librarymanager", "addlibrary" };
            AbstractAddInfo[] parsed = AbstractAddInfo.ParseBatchArgumentsList(command, arguments).ToArray();
            Assert.Equal(UTIL, ((AddLibraryInfo)parsed[0]).Library);
            Assert.Equal("U", parsed[0].Namespace);
            var placeholder = (AddPlaceholderInfo)parsed[1];
            // The placeholder's null namespace comes back as null, although it was written as an
            // empty string.
            Assert.Equal(new object[] { "BasePh", BASE, null, "Server" }, new object[] { placeholder.Placeholder, placeholder.DefaultResolution, placeholder.Namespace, placeholder.SettingsServer });

            // A list that does not start with a known info type gives null instead of throwing.
            Assert.Null(AbstractAddInfo.ParseBatchArgumentsList(command, new[] { "other" }));
            // AddLibraryInfo with only the library is one value short, and AddPlaceholderInfo with
            // five values is one value too many.
            Assert.Throws<BatchTooFewArgumentsException>(() => AbstractAddInfo.ParseBatchArguments(command, new[] { "AddLibraryInfo", UTIL }));
            Assert.Throws<BatchTooManyArgumentsException>(() => AbstractAddInfo.ParseBatchArguments(command, new[] { "AddPlaceholderInfo", "a", "b", "c", "d", "e" }));
            // In a list, the same shortfall and a trailing extra argument both throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => AbstractAddInfo.ParseBatchArgumentsList(command, new[] { "AddLibraryInfo", UTIL }));
            Assert.Throws<ArgumentException>(() => AbstractAddInfo.ParseBatchArgumentsList(command, arguments.Concat(new[] { "x" }).ToArray()));

            // the add-library command: without an editor (--run has no frame) on the library manager of
            // the active application, or of the path given first; the menu's arguments are the dialog's choices
            Install("Base", "2.0.0.0");
            (int nHandle, Guid _, Guid libMan) = MakeProject();
            Guid pool = Projects.Add(nHandle, "LibManObjectFactory", "", "Pool");
            var add = new AddLibraryCommand();
            Assert.Equal(command, add.BatchCommand);
            // The info was created with an empty namespace; the stored item ends up with Util, the
            // library's title, as the check below shows.
            Assert.Equal(0, Program.Run(new[] { "--run", "librarymanager", "addlibrary", "--" }.Concat(new AddLibraryInfo(UTIL, "").CreateBatchArguments()).ToArray()));
            // The first argument is a path, and the lower-case "pool" still finds the object named
            // Pool. The namespace B is kept as given.
            add.ExecuteBatch(new[] { "pool" }.Concat(new AddLibraryInfo(BASE, "B").CreateBatchArguments()).ToArray());
            Assert.Equal(new[] { UTIL + " Util" }, Read(nHandle, libMan).GetAllLibraries(false).Select(i => i.Name + " " + i.Namespace));
            Assert.Equal(new[] { BASE + " B" }, Read(nHandle, pool).GetAllLibraries(false).Select(i => i.Name + " " + i.Namespace));
            // Dev.Plc names an object that is not a library manager, so the command throws.
            Assert.Throws<ArgumentException>(() => add.ExecuteBatch(new[] { "Dev.Plc" }.Concat(new AddLibraryInfo(BASE, "").CreateBatchArguments()).ToArray()));
            // CreateBatchArguments opens the add dialog. The check selects the only result, or its
            // first child if the result is a group, and confirms, so the arguments are those for
            // Base with a null namespace.
            WhenShown<AddManagedLibraryDialog>(d =>
            {
                var view = Field<TreeTableView>(d.Browser, "_resultView");
                ITreeTableNode node = Roots(view.Model).Single();
                view.GetViewNode(node.HasChildren ? node.GetChild(0) : node).Selected = true;
                Field<Button>(d, "_okButton").PerformClick();
            });
            Assert.Equal(new AddLibraryInfo(BASE, null).CreateBatchArguments(), add.CreateBatchArguments());

            // the editor in front takes the same arguments
            Projects.ObjectManager.RemoveObject(nHandle, pool);
            LibManControl editor = OpenEditor(nHandle, libMan);
            editor.LibManViewListener.Delete();
            // The placeholder goes to the manager of the open editor, because the pool is gone.
            add.ExecuteBatch(new AddPlaceholderInfo("BasePh", BASE, "", "").CreateBatchArguments());
            var item = (IPlaceholderLibManItem)Read(nHandle, libMan).GetAllLibraries(false).Last();
            // The placeholder comes last, and its empty namespace is stored as Base, the title of
            // its default resolution.
            Assert.Equal(new[] { "BasePh", BASE, "Base" }, new[] { item.PlaceholderName, item.DefaultResolution, item.Namespace });
        }

        [Fact]
        public void NodeFinder_ASiblingAfterARecursionNodeIsFound()
        {
            // P depends on Q; Q depends on P (a recursion below P) and on R
            Install("R", "1.0.0.0");
            Install("Q", "1.0.0.0", null, "P, 1.0.0.0 (ACME)", "R, 1.0.0.0 (ACME)");
            Install("P", "1.0.0.0", null, "Q, 1.0.0.0 (ACME)");
            (int nHandle, Guid app, Guid libMan) = MakeProject();
            new LibraryLoader().LoadLibrary("P, 1.0.0.0 (ACME)", nHandle, app, false);
            ILibManObject9 lmo = Read(nHandle, libMan);
            // P is the single root of the compact hierarchy and Q is P's one child. Q's first
            // child marks the recursion back to P, and its second child is R.
            ILibManNode q = lmo.GetLibraryHierarchyCompact().Single().ChildNodes.Single();
            ILibManNode[] children = q.ChildNodes.ToArray();
            Assert.NotNull(children[0].RecursionNode);
            var finder = new LibraryTreeNodeFinder();
            // The finder has to continue past the recursion node to reach R, whether it searches
            // by node Id or by library name.
            Assert.Equal(children[1].Id, finder.FindLibManNode(children[1].Id, lmo)?.Id);
            Assert.Equal(children[1].Id, finder.FindLibManNode("R, 1.0.0.0 (ACME)", lmo)?.Id);
        }

        [Fact]
        public void Comparer_ItemsWithoutNamespaceOrDefaultResolution()
        {
            var comparer = LibManObjectComparer.LibManItemEqualityComparer.Instance;
            Assert.True(comparer.Equals(new ManagedLibManItem(UTIL), new ManagedLibManItem(UTIL)));
            // Items count as equal only when their namespaces match as well, so a null namespace
            // differs from Util.
            Assert.False(comparer.Equals(new ManagedLibManItem(UTIL), new ManagedLibManItem(UTIL) { Namespace = "Util" }));
            Assert.True(comparer.Equals(new PlaceholderLibManItem("Ph", null, Guid.Empty), new PlaceholderLibManItem("Ph", null, Guid.Empty)));
            // Placeholders with the same name are compared by their default resolution, so null
            // differs from BASE.
            Assert.False(comparer.Equals(new PlaceholderLibManItem("Ph", null, Guid.Empty), new PlaceholderLibManItem("Ph", BASE, Guid.Empty)));
        }

        private static void Click(Form dialog, string stButton) => Field<Button>(dialog, stButton).PerformClick();

        private static void SelectRow(TreeTableView tree, Func<ITreeTableNode, bool> match)
        {
            // Expanding everything first puts nested rows among the visible rows. The first
            // matching row, counted from the top, is then selected.
            tree.ExpandAll();
            Enumerable.Range(0, tree.VisibleRowCount).Select(tree.GetNodeAtRow).First(n => match(tree.GetModelNode(n))).Selected = true;
        }

        [Fact]
        public void PlaceholdersDialog_RedirectsAndUpdatesAsOneUndoStep_NoLibraryNameRefused()
        {
            Install("Base", "2.0.0.0");
            Install("Base", "2.1.0.0");
            Install("Util", "1.0.0.0");
            (int nHandle, Guid app, Guid libMan) = MakeProject();
            var loader = new LibraryLoader();
            loader.LoadPlaceholderLibrary("BasePh", BASE, nHandle, app, Guid.Empty, false);
            // UtilPh defaults to Util 0.9, which is not installed, so the placeholder is
            // unresolved.
            loader.LoadPlaceholderLibrary("UtilPh", "Util, 0.9.0.0 (ACME)", nHandle, app, Guid.Empty, false);
            LibManControl editor = OpenEditor(nHandle, libMan);
            Assert.True(Field<ToolStripButton>(editor, "_placeholdersButton").Available);

            string[] rows = null;
            WhenShown<PELTELOR.ElreVia.LibManEditor.PlaceholdersDialog.PlaceholderDialog>(d =>
            {
                // an unresolved placeholder is updated to the newest installed version of its library
                var update = Field<Button>(d, "_updateButton");
                Assert.True(update.Enabled);
                update.PerformClick();
                // After one update nothing remains to update, so the button turns disabled.
                Assert.False(update.Enabled);
                var tree = Field<TreeTableView>(d, "_tree");
                // The rows are captured after the update. UtilPh now shows Util 1.0 in column 3,
                // while BasePh's columns 2 and 3 stay empty.
                rows = Roots(tree.Model).Select(n => string.Join("|", Enumerable.Range(0, 5).Select(n.GetValue))).ToArray();
                SelectRow(tree, n => (string)n.GetValue(0) == "BasePh");
                // The box offers the installed Base versions, the newest first.
                Assert.Equal(new[] { "Base, 2.1.0.0 (ACME)", BASE }, Field<ComboBox>(d, "_redirectionBox").Items.Cast<string>());
                // Text that names no library is refused with a message, and OK leaves the dialog
                // open with DialogResult None.
                Field<ComboBox>(d, "_redirectionBox").Text = "no library";
                Click(d, "_setButton");
                Click(d, "_okButton");
                Assert.Equal(DialogResult.None, d.DialogResult);
                Field<ComboBox>(d, "_redirectionBox").Text = "Base, 2.1.0.0 (ACME)";
                Click(d, "_setButton");
                Click(d, "_okButton");
            });
            // The call returns only after the check has closed the dialog, so rows is filled when
            // it is asserted.
            editor.LibManViewListener.ShowPlaceholders();
            Assert.Equal(new[] { "BasePh|" + BASE + "|||" + BASE + " (Default)", "UtilPh|Util, 0.9.0.0 (ACME)||Util, 1.0.0.0 (ACME)|Util, 0.9.0.0 (ACME) (Default)" }, rows);
            Assert.Contains(_messages, m => m.Contains("no library"));
            IPlaceholderRedirection redirection = ((ILibManObject5)Read(nHandle, libMan)).PlaceholderRedirection;
            Assert.Equal("Base, 2.1.0.0 (ACME)", redirection.GetRedirectedPlaceholderResolution("BasePh"));
            Assert.Equal("Util, 1.0.0.0 (ACME)", redirection.GetRedirectedPlaceholderResolution("UtilPh"));
            Assert.Equal(new[] { "BasePh = Base, 2.1.0.0 (ACME)", "UtilPh = Util, 1.0.0.0 (ACME)" }, TopNodes(editor).Select(n => Info(n).NodeText));

            // A single Undo removes both redirections, the one from the update and the one that
            // was set, so the dialog's changes form one step.
            Projects.ObjectManager.GetUndoManager(nHandle).Undo();
            Assert.Empty(((ILibManObject5)Read(nHandle, libMan)).PlaceholderRedirection.GetRedirectedPlaceholderNames());
            Assert.Equal("BasePh = " + BASE, Info(TopNodes(editor)[0]).NodeText);
        }

        [Fact]
        public void PropertiesDialog_NamespaceAndAttributesAsOneUndoStep_HintBarLeavesTheTreeFree()
        {
            Install("Util", "1.0.0.0");
            (int nHandle, Guid app, Guid libMan) = MakeProject();
            new LibraryLoader().LoadLibrary(UTIL, nHandle, app, false);
            LibManControl editor = OpenEditor(nHandle, libMan);
            var tree = (TreeTableView)editor.Panes[0];
            // The hint panel and the tree must not overlap.
            Assert.False(Field<CaptionStyleHintPanel>(editor, "_hintPanel").Bounds.IntersectsWith(tree.Bounds));

            var properties = Field<ToolStripButton>(editor, "_propertiesButton");
            // Properties stays disabled until a library is selected.
            Assert.False(properties.Enabled);
            editor.SetSelectedNodes(new[] { TopNodes(editor)[0].ItemId });
            Assert.True(properties.Enabled);
            WhenShown<LibraryPropertiesDialog>(d =>
            {
                Assert.Equal("Util", Field<TextBox>(d, "_namespaceBox").Text);
                Field<TextBox>(d, "_namespaceBox").Text = "U2";
                Field<CheckBox>(d, "_optionalBox").Checked = true;
                // DialogResult is set to OK before WhenShown closes the form, so the editor
                // applies both changes.
                d.DialogResult = DialogResult.OK;
            });
            properties.PerformClick();
            ILibManItem item = Read(nHandle, libMan).GetAllLibraries(false).Single();
            Assert.Equal("U2", item.Namespace);
            Assert.True(((IExtendedLibManItemAttributes5)item).Optional);
            // The library stays Available after it is marked optional.
            Assert.Equal(LibraryState.Available, Info(Selected(editor)).State);

            // A single Undo restores both the namespace and Optional.
            Projects.ObjectManager.GetUndoManager(nHandle).Undo();
            item = Read(nHandle, libMan).GetAllLibraries(false).Single();
            Assert.Equal("Util", item.Namespace);
            Assert.False(((IExtendedLibManItemAttributes5)item).Optional);
        }

        [Fact]
        public void DownloadDialog_InstallsFromTheStore_MissingOneFails_UninstallAgain_TreeReloads()
        {
            // The store folder follows the company, title and version layout, and its index file
            // lists Util.library.
            string stVersionFolder = Path.Combine(_folder, "store", "ACME", "Util", "1.0.0.0");
            Directory.CreateDirectory(stVersionFolder);
            // Util is installed and uninstalled, so only its saved file remains, and that file is
            // copied into the store.
            _mgr.UninstallLibrary(_repo, Install("Util", "1.0.0.0"));
            File.Copy(Path.Combine(_folder, "Util_1.0.0.0.library"), Path.Combine(stVersionFolder, "Util.library"));
            File.WriteAllText(Path.Combine(stVersionFolder, "index"), "Util.library\n");
            (int nHandle, Guid app, Guid libMan) = MakeProject();
            new LibraryLoader().LoadLibrary(UTIL, nHandle, app, false);
            new LibraryLoader().LoadLibrary("Missing, 1.0.0.0 (ACME)", nHandle, app, false);
            LibManControl editor = OpenEditor(nHandle, libMan);
            // The button is enabled because the manager lists libraries that are not installed.
            Assert.True(Field<ToolStripButton>(editor, "_downloadMissingLibrariesButton").Enabled);

            // The store is addressed by a file URI built from the folder. The finally block clears
            // the variable so that later tests see no store.
            Environment.SetEnvironmentVariable("ELREVIA_LIBRARY_DOWNLOAD_URL", new Uri(Path.Combine(_folder, "store")).AbsoluteUri);
            try
            {
                var states = new List<string>();
                WhenShown<LibraryDownloadDialog>(d =>
                {
                    var tree = Field<TreeTableView>(d, "_tree");
                    // Each snapshot lists, for every row, its check mark, its name and its state.
                    Func<string> rows = () => string.Join(", ", Roots(tree.Model).Select(n => n.GetValue(0) + " " + n.GetValue(1) + " " + n.GetValue(2)));
                    states.Add(rows());
                    Click(d, "_downloadButton");
                    states.Add(rows());
                    // Missing is not in the store, so its download fails and nothing is installed
                    // for it.
                    Assert.Null(_mgr.FindLibrary("Missing, 1.0.0.0 (ACME)", out _));
                    // the downloaded library is uninstalled again, then downloaded once more
                    SelectRow(tree, n => n.GetValue(1).ToString() == UTIL);
                    Click(d, "_uninstallButton");
                    states.Add(rows());
                    Assert.Null(_mgr.FindLibrary(UTIL, out _));
                    Click(d, "_downloadButton");
                    states.Add(rows());
                });
                Field<ToolStripButton>(editor, "_downloadMissingLibrariesButton").PerformClick();
                // The snapshots are taken before the download, after it, after uninstalling Util
                // and after downloading Util again. Missing stays failed throughout.
                Assert.Equal(new[]
                {
                    "[x] Util, 1.0.0.0 (ACME) None, [x] Missing, 1.0.0.0 (ACME) None",
                    "[x] Util, 1.0.0.0 (ACME) Installed, [x] Missing, 1.0.0.0 (ACME) DownloadingFailed",
                    "[x] Util, 1.0.0.0 (ACME) None, [x] Missing, 1.0.0.0 (ACME) DownloadingFailed",
                    "[x] Util, 1.0.0.0 (ACME) Installed, [x] Missing, 1.0.0.0 (ACME) DownloadingFailed",
                }, states);
                Assert.NotNull(_mgr.GetLibrary(_repo, UTIL));
                // After the dialog closes the tree is reloaded: Missing stays unavailable and Util
                // becomes available, in the order of their texts.
                Assert.Equal(new[] { LibraryState.Unavailable, LibraryState.Available }, TopNodes(editor).Select(n => Info(n).State).ToArray());
            }
            finally
            {
                Environment.SetEnvironmentVariable("ELREVIA_LIBRARY_DOWNLOAD_URL", null);
            }
        }

        [Fact]
        public void SummaryDialog_ListsWhereEachLibraryIsUsed_ShowOccurrencesSelectsIt()
        {
            Install("Base", "2.0.0.0");
            Install("Util", "1.0.0.0", null, BASE);
            (int nHandle, Guid app, Guid libMan) = MakeProject();
            new LibraryLoader().LoadLibrary(UTIL, nHandle, app, false);
            new LibraryLoader().LoadLibrary(BASE, nHandle, app, false);
            LibManControl editor = OpenEditor(nHandle, libMan);

            string[] rows = null;
            WhenShown<PELTELOR.ElreVia.LibManEditor.LibraryFinder.LibraryFinderDialog>(d =>
            {
                var tree = Field<TreeTableView>(d, "_tree");
                tree.ExpandAll();
                rows = Enumerable.Range(0, tree.VisibleRowCount).Select(i => tree.GetModelNode(tree.GetNodeAtRow(i))).Select(n => n.GetValue(0) + " | " + n.GetValue(1)).ToArray();
                // The chosen row is Util as a child row, the row where Util uses Base. Show then
                // selects Base below Util in the editor.
                SelectRow(tree, n => n.Parent != null && (string)n.GetValue(0) == "Util, 1.0.0.0 (ACME)");
                Click(d, "_showButton");
            });
            Field<ToolStripButton>(editor, "_summaryButton").PerformClick();
            // Base is used twice, through Util and directly by the manager, and Util once,
            // directly. The path column shows how a library is reached, e.g. Util > Base.
            Assert.Equal(new[]
            {
                BASE + " | 2", UTIL + " | " + UTIL + " > " + BASE, Strings.LibraryManagerItself + " | " + BASE,
                UTIL + " | 1", Strings.LibraryManagerItself + " | " + UTIL,
            }, rows);
            LibraryTreeNode selected = Selected(editor);
            Assert.Equal(BASE, Info(selected).DisplayName);
            Assert.Equal(UTIL, Info((LibraryTreeNode)selected.Parent).DisplayName);
        }

        private const string PAR = "Par, 1.0.0.0 (ACME)";
        /// <summary>
        /// The constant list holds nSize, which carries an end-of-line comment, and sName. The
        /// dialog leaves out nCounter from the non-constant list.
        /// </summary>
        private const string GLOBALS = "VAR_GLOBAL CONSTANT\n  nSize : INT := 10; // buffer size\n  sName : STRING := 'abc';\nEND_VAR\nVAR_GLOBAL\n  nCounter : INT;\nEND_VAR\n";

        private static string[] Rows(TreeTableView tree, int nColumns)
        {
            tree.ExpandAll();
            return Enumerable.Range(0, tree.VisibleRowCount).Select(i => tree.GetModelNode(tree.GetNodeAtRow(i)))
                .Select(n => string.Join("|", Enumerable.Range(0, nColumns).Select(n.GetValue))).ToArray();
        }

        /// <summary>
        /// Maps each stored parameter of Par from list.name to its text, e.g. Settings.nSize to 20.
        /// An empty map means that every value is at its default.
        /// </summary>
        private static Dictionary<string, string> ParameterValues(int nHandle, Guid libMan)
            => ((ILibManObject11)Read(nHandle, libMan)).GetParameterValues(PAR).ToDictionary(v => v.Key, v => v.Value.ToString());

        [Fact]
        public void ParametersDialog_ConstantsOfTheParameterLists_EditResetAsUndoSteps_InvalidValueRefused()
        {
            // Passing the empty dependency array selects the overload that takes the globals, so
            // Par gets its Settings list and no library manager.
            Install("Par", "1.0.0.0", null, GLOBALS, new string[0]);
            Install("Util", "1.0.0.0");
            (int nHandle, Guid app, Guid libMan) = MakeProject();
            new LibraryLoader().LoadLibrary(PAR, nHandle, app, false);
            new LibraryLoader().LoadLibrary(UTIL, nHandle, app, false);
            LibManControl editor = OpenEditor(nHandle, libMan);

            string[] rows = null, documentation = null;
            WhenShown<PELTELOR.ElreVia.LibManEditor.LibraryParameters.LibraryParameterDialog>(d =>
            {
                var tree = Field<TreeTableView>(d, "_tree");
                rows = Rows(tree, 4);
                SelectRow(tree, n => (string)n.GetValue(0) == "nSize");
                documentation = Field<TextBox>(d, "_documentation").Lines;
                Assert.Equal("10", Field<TextBox>(d, "_valueBox").Text);
                // "1 +" does not parse. It is refused with a message, and OK leaves the dialog
                // open.
                Field<TextBox>(d, "_valueBox").Text = "1 +";
                Click(d, "_setButton");
                Click(d, "_okButton");
                Assert.Equal(DialogResult.None, d.DialogResult);
                // The valid value 20 is set and accepted, and the dialog closes.
                Field<TextBox>(d, "_valueBox").Text = "20";
                Click(d, "_setButton");
                Click(d, "_okButton");
            });
            Field<ToolStripButton>(editor, "_parametersButton").PerformClick();
            // The columns are name, type, value and default. The library row and the list row have
            // empty cells.
            Assert.Equal(new[] { PAR + "|||", "Settings|||", "nSize|INT|10|10", "sName|STRING|'abc'|'abc'" }, rows);
            // The documentation box shows the declaration with its comment as the entry at index
            // 1.
            Assert.Equal("nSize : INT := 10  // buffer size", documentation[1]);
            Assert.Contains(_messages, m => m.Contains("1 +"));
            Assert.Equal(new Dictionary<string, string> { { "Settings.nSize", "20" } }, ParameterValues(nHandle, libMan));

            // the stored value is shown; reset gives the default value back, which removes it
            WhenShown<PELTELOR.ElreVia.LibManEditor.LibraryParameters.LibraryParameterDialog>(d =>
            {
                var tree = Field<TreeTableView>(d, "_tree");
                rows = Rows(tree, 4);
                SelectRow(tree, n => (string)n.GetValue(0) == "Settings");
                // Resetting the list row resets every constant in it.
                Click(d, "_resetButton");
                Click(d, "_okButton");
            });
            editor.LibManViewListener.ShowParameterDialog();
            Assert.Equal("nSize|INT|20|10", rows[2]);
            Assert.Empty(ParameterValues(nHandle, libMan));
            IUndoManager undo = Projects.ObjectManager.GetUndoManager(nHandle);
            // The first Undo reverts the reset and brings 20 back. The second reverts the first
            // edit and leaves no stored values.
            undo.Undo();
            Assert.Equal(new Dictionary<string, string> { { "Settings.nSize", "20" } }, ParameterValues(nHandle, libMan));
            undo.Undo();
            Assert.Empty(ParameterValues(nHandle, libMan));
        }

        /// <summary>Requires the placeholder BasePh at Base 2.1 for every POU.</summary>
        private sealed class PlaceholderConsumer : IRequiredLibraryConsumer
        {
            public string Consumer => "Test";
            public Type ManagedObjectType => typeof(PELTELOR.ElreVia.POUObject.IPOUObject);
            /// <summary>
            /// Requiring Base 2.1 while BasePh resolves to Base 2.0 makes the current resolution
            /// too old.
            /// </summary>
            public IEnumerable<IRequiredLibrary> RequiredLibraries => new IRequiredLibrary[] { new RequiredPlaceholderLibrary { Placeholder = "BasePh", DefaultResolution = "Base, 2.1.0.0 (ACME)" } };
        }

        [Fact]
        public void TooOldResolutions_AreRedirectedToTheNewestVersionFromThePlaceholdersDialog()
        {
            Install("Base", "2.0.0.0");
            Install("Base", "2.1.0.0");
            (int nHandle, Guid app, Guid libMan) = MakeProject();
            new LibraryLoader().LoadPlaceholderLibrary("BasePh", BASE, nHandle, app, Guid.Empty, false);
            Projects.Add(nHandle, "POU", "Dev.Plc.App", "P");
            LibManControl editor = OpenEditor(nHandle, libMan);

            // the system instance is told of the consumer as it would learn it at the start
            object provider = PELTELOR.ElreVia.Core.ComponentModel.ComponentModel.Singleton.GetSharedInstance(typeof(RequiredLibraryProviderSystemInstance));
            FieldInfo consumers = provider.GetType().GetField("_requiredLibraryConsumers", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo initialized = provider.GetType().GetField("_bInitialized", BindingFlags.NonPublic | BindingFlags.Instance);
            // The old values are kept because the instance is shared, and finally puts them back.
            object oldConsumers = consumers.GetValue(provider), oldInitialized = initialized.GetValue(provider);
            consumers.SetValue(provider, new IRequiredLibraryConsumer[] { new PlaceholderConsumer() });
            initialized.SetValue(provider, true);
            try
            {
                string[] tooOld = null, placeholders = null;
                WhenShown<PELTELOR.ElreVia.LibManEditor.PlaceholdersDialog.PlaceholderDialog>(d =>
                {
                    // The inner check is armed inside the outer one before the button opens the
                    // second dialog. _newestButton picks the newest installed version.
                    WhenShown<PELTELOR.ElreVia.LibManEditor.Placeholder.RequiredLibraries.TooOldPlaceholderResolutionsDialog>(t =>
                    {
                        Click(t, "_newestButton");
                        tooOld = Rows(Field<TreeTableView>(t, "_tree"), 4);
                        Click(t, "_okButton");
                    });
                    Click(d, "_tooOldButton");
                    placeholders = Rows(Field<TreeTableView>(d, "_tree"), 4);
                    // After the redirection no resolution is too old any more, so the button turns
                    // disabled.
                    Assert.False(Field<Button>(d, "_tooOldButton").Enabled);
                });
                editor.LibManViewListener.ShowPlaceholders();
                Assert.Equal(new[] { "BasePh|2.0.0.0|2.1.0.0|Base, 2.1.0.0 (ACME)" }, tooOld);
                Assert.Equal(new[] { "BasePh|" + BASE + "||Base, 2.1.0.0 (ACME)" }, placeholders);
                Assert.Equal("Base, 2.1.0.0 (ACME)", ((ILibManObject5)Read(nHandle, libMan)).PlaceholderRedirection.GetRedirectedPlaceholderResolution("BasePh"));
            }
            finally
            {
                consumers.SetValue(provider, oldConsumers);
                initialized.SetValue(provider, oldInitialized);
            }
        }

        /// <summary>The calls of the parameter model to its view: dialogs answered, the import summary kept.</summary>
        private sealed class ParameterView : PELTELOR.ElreVia.LibManEditor.LibraryParameters.ILibraryParameterModelListener
        {
            public string Folder;
            public string[] Issues;
            public PELTELOR.ElreVia.LibManEditor.LibraryParameters.LibraryParameterTreeTableModel Model;
            public void SetTableModel(PELTELOR.ElreVia.LibManEditor.LibraryParameters.LibraryParameterTreeTableModel tableModel) => Model = tableModel;
            public void SetEnabled(PELTELOR.ElreVia.LibManEditor.LibraryParameters.EEditorPosition eEditorPosition, bool bEnable) { }
            public void ShowDocumentation(SignatureOrPropertyInfo signatureInfo, bool bVerifiedLib, Guid gdApplication) { }
            /// <summary>
            /// The dialogs are answered without being shown: export selection and folder browser
            /// return true, and the import summary only hands over its issues.
            /// </summary>
            public bool DisplayExportSelectionDialog(Form dialog) => true;
            public bool DisplayFolderBrowserDialog(out string stSelectedFolder) { stSelectedFolder = Folder; return true; }
            public void DisplayImportSummaryDialog(Form dialog) => Issues = ((PELTELOR.ElreVia.LibManEditor.LibraryParameters.Import.ImportSummaryDialog)dialog).Issues.ToArray();
            public void SetFrameCursor(Cursor cursor) { }
            public void SelectNode(ITreeTableNode node) { }
        }

        [Fact]
        public void Parameters_ExportedFileImportsAgain_LinesThatDoNotFitAreSummed()
        {
            Install("Par", "1.0.0.0", null, GLOBALS, new string[0]);
            (int nHandle, Guid app, Guid libMan) = MakeProject();
            new LibraryLoader().LoadLibrary(PAR, nHandle, app, false);
            LibManControl editor = OpenEditor(nHandle, libMan);
            var view = new ParameterView { Folder = _folder };
            var parameters = new PELTELOR.ElreVia.LibManEditor.LibraryParameters.LibraryParameterController(view);
            parameters.Initialize(new ProgressCallback(), editor, Read(nHandle, libMan));
            Func<ITreeTableNode, string> value = n => (string)n.GetValue(2);
            // Below the single root, the first child is the Settings list, and its two children
            // are nSize and sName.
            ITreeTableNode[] constants = { Roots(view.Model).Single().GetChild(0).GetChild(0), Roots(view.Model).Single().GetChild(0).GetChild(1) };
            // Column 2 holds the value. With nSize set to 30, the export writes Par.csv with one
            // line per constant in the form list;name;type;value.
            constants[0].SetValue(2, "30");
            parameters.Export();
            string stFile = Path.Combine(_folder, "Par.csv");
            Assert.Equal(new[] { "Settings;nSize;INT;30", "Settings;sName;STRING;'abc'" }, File.ReadAllLines(stFile));

            File.AppendAllLines(stFile, new[] { "Settings;sName;STRING;'x;y'", "Other;nSize;INT;1", "Settings;nOther;INT;1", "Settings;nSize;DINT;5", "Settings;nSize" });
            File.WriteAllText(Path.Combine(_folder, "empty.csv"), "\n");
            // nSize is cleared before the import, so getting 30 back proves that the import read
            // it. 'x;y' replaces 'abc' because its line comes later.
            constants[0].SetValue(2, "");
            parameters.Import(new[] { stFile, Path.Combine(_folder, "empty.csv"), Path.Combine(_folder, "none.csv") });
            Assert.Equal(new[] { "30", "'x;y'" }, constants.Select(value));
            // The empty file and the file that does not exist are both reported at position 0.
            Assert.Equal(new[]
            {
                stFile + ":4 ParameterlistNotFound", stFile + ":5 VariableNotFound", stFile + ":6 UnexpectedType", stFile + ":7 UnexpectedNumberOfColumns",
                Path.Combine(_folder, "empty.csv") + ":0 EmptyFile", Path.Combine(_folder, "none.csv") + ":0 Exception",
            }, view.Issues);
            // The import changes only the model, and the stored values change only through
            // ApplyChanges.
            Assert.True(parameters.CanCloseDialog() && parameters.ApplyChanges());
            Assert.Equal(new Dictionary<string, string> { { "Settings.nSize", "30" }, { "Settings.sName", "'x;y'" } }, ParameterValues(nHandle, libMan));
        }

        /// <summary>The calls of the download model to its view; a progress report cancels the download.</summary>
        private sealed class DownloadView : PELTELOR.ElreVia.LibManEditor.ILibraryDownloadModelListener
        {
            public LibraryDownloadController Controller;
            public readonly Dictionary<PELTELOR.ElreVia.LibManEditor.EEditorPosition, bool> Enabled = new Dictionary<PELTELOR.ElreVia.LibManEditor.EEditorPosition, bool>();
            public LibraryDownloadTreeModel Model;
            public void SetTableModel(LibraryDownloadTreeModel tableModel) => Model = tableModel;
            public void SetEnabled(PELTELOR.ElreVia.LibManEditor.EEditorPosition eEditorPosition, bool bEnable) => Enabled[eEditorPosition] = bEnable;
            public void SetVisible(PELTELOR.ElreVia.LibManEditor.EEditorPosition eEditorPosition, bool bVisible) { }
            public void TaskProgress(int iProgress) { }
            /// <summary>
            /// Every progress report that comes with a range cancels through the controller, so the
            /// download stops before the first library.
            /// </summary>
            public void TaskProgress(int iValue, int iMinimum, int iMaximum) => Controller.CancelDownload();
            public void EnsureVisible(ITreeTableNode node) { }
        }

        [Fact]
        public void Download_CancelledBeforeTheFirstLibrary_AllEndCancelled_NothingInstalled()
        {
            (int nHandle, Guid app, Guid libMan) = MakeProject();
            var view = new DownloadView();
            view.Controller = new LibraryDownloadController(view);
            // The second item uses * as its version.
            var items = new[] { new LibraryDownloadItem { Title = "Util", Version = "1.0.0.0", Company = "ACME" }, new LibraryDownloadItem { Title = "Io", Version = "*", Company = "ACME" } };
            view.Controller.Initialize(items, nHandle, libMan);
            view.Controller.DownloadMissingLibrariesCompoundAction();
            // The cancel arrives inside the compound action, so both items end up Cancelled and
            // Util is not installed.
            Assert.Equal(new[] { "Cancelled", "Cancelled" }, Roots(view.Model).Select(n => n.GetValue(2).ToString()));
            Assert.Null(_mgr.FindLibrary(UTIL, out _));
            // Afterwards Start is enabled and Cancel is disabled again.
            Assert.True(view.Enabled[PELTELOR.ElreVia.LibManEditor.EEditorPosition.StartDownload]);
            Assert.False(view.Enabled[PELTELOR.ElreVia.LibManEditor.EEditorPosition.CancelDownload]);
        }
    }
}
