/*
 * Builds a library with one function block, saves it as a compiled library, installs it into a
 * repository, loads it into a project, and checks that going to the definition of one of its
 * members opens the library manager at that library. It then reopens the saved project through the
 * host and checks that the compiled library is loaded again. Frame.ShowView is replaced for the
 * test and restored in the finally block, where the repository is also removed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ElreVia.Tests.Part002;
using PELTELOR.ElreVia.BrowserCommands;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.HostProgram;
using PELTELOR.ElreVia.LibManEditor.LibManCtrl;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.ProjectInfoObject;
using Xunit;

namespace ElreVia.Tests.Part004
{
    public class GoToLibraryDefinitionTests : StProjectTestBase
    {
        private const string LIB = "Lib, 1.0.0.0 (ACME)";

        static GoToLibraryDefinitionTests()
        {
            // A static constructor runs before the first test of the class, so the repository
            // location is set before any ManagedLibraryManager is created. The variable is set for
            // the whole process, not just this class.
            Environment.SetEnvironmentVariable("ELREVIA_LIBRARY_REPOSITORIES", Path.Combine(Path.GetTempPath(), "ElreVia.Tests.Part020.Repositories"));
        }

        [Fact]
        public void GoToDefinitionOnALibraryObjectOpensTheLibraryManagerAtIt()
        {
            var mgr = new ManagedLibraryManager();
            IManagedLibraryRepository repo = mgr.InsertRepository(0, PathOf("repo"), "Test04");
            // the frame shows the views in a window, as the main window does
            var form = new Form();
            Action<IView> savedShowView = Frame.ShowView;
            // Docking the view into a shown form and pumping messages gives the view a live
            // control, so the tree's selected nodes can be read after the command.
            Frame.ShowView = view => { view.Control.Dock = DockStyle.Fill; form.Controls.Add(view.Control); form.Show(); Application.DoEvents(); };
            try
            {
                // a library Lib with FB_Lib, installed and loaded into the application
                string stPath = PathOf("Lib.library");
                IProject lib = Engine.Instance.Projects.CreateProject(stPath, true);
                var info = new ProjectInformationObject();
                info.SetValue("Title", "Lib");
                info.SetValue("Version", new VersionImpl(new Version("1.0.0.0")));
                info.SetValue("Company", "ACME");
                // Guid.Empty places the project information object at the top of the library
                // project, under the fixed ProjectInformationObject.ObjectGuid.
                ObjectMgr.AddObject(lib.Handle, Guid.Empty, ProjectInformationObject.ObjectGuid, info, "Project Information", -1);
                Projects.Add(lib.Handle, "Folder", "", "F");
                Guid fbLib = Projects.Add(lib.Handle, "POU", "F", "FB_Lib");
                IMetaObject mo = ObjectMgr.GetObjectToModify(lib.Handle, fbLib);
                ((PELTELOR.ElreVia.POUObject.POU)mo.Object).Declaration = "FUNCTION_BLOCK FB_Lib\nVAR_INPUT\n\tbIn : BOOL;\nEND_VAR\n";
                ObjectMgr.SetObject(mo, true);
                string stCompiled = PathOf("Lib.compiled-library");
                // The library project is closed even if saving as a compiled library fails, so it
                // does not stay open for the rest of the test.
                try { mgr.SavePrimaryProjectAsCompiledLibrary(stCompiled); }
                finally { lib.Close(); }
                IManagedLibrary installed = mgr.InstallLibrary(repo, stCompiled, false);

                CreateProject(true);
                Guid app = Find(Project, "PLC.Plc Logic.App");
                Projects.Add(Project.Handle, "LibManObjectFactory", "PLC.Plc Logic.App", "Library Manager");
                // The library is named by its display string, which must match the installed
                // library's title, version and company.
                new LibraryLoader().LoadLibrary(LIB, Project.Handle, app, false);
                SetTexts(Prg, "PROGRAM PLC_PRG\nVAR\n\tfbLib : FB_Lib;\nEND_VAR\n", "fbLib.bIn := TRUE;\n");

                // the cursor on bIn in "fbLib.bIn := TRUE;"
                OpenEditor(Prg).Select(Position(true, 0, 7), 0);
                new GoToDefinitionCommand().ExecuteBatch(new string[0]);

                // no source editor for the compiled library's FB: the library manager, at the library
                var editor = (LibManControl)Engine.Instance.Frame.ActiveView;
                var tree = (PELTELOR.ElreVia.Controls.Controls.TreeTableView)editor.Panes[0];
                var selected = (LibraryTreeNode)tree.GetModelNode(tree.SelectedNodes.Single());
                // The library manager's first pane is the tree whose single selected node is the
                // library itself.
                Assert.Equal(LIB, ((LibraryTreeNodeData)selected.GetValue(0)).Info.DisplayName);

                // opened again, the project loads the libraries of its library managers
                form.Dispose();
                Project.Save();
                CloseAll();
                // Only the discard (middle) result is ignored; the exit code and error text are
                // checked below, with the error text shown when the code is not 0.
                var (rc, _, error) = RunHost("--project", PathOf("p.project"), "--list-objects");
                Assert.True(rc == 0, error);
                // After reopening, the project list must contain a project flagged as a compiled
                // library whose path is the installed file's path in the repository, not the file
                // that was saved before installing.
                Assert.Contains(Engine.Instance.Projects.Projects, p => p.HasAttribute(ProjectAttributes.CompiledLibrary) && p.Path == mgr.GetFilePath(installed));
            }
            finally
            {
                Frame.ShowView = savedShowView;
                // The form is disposed here too, so it is also closed when the test fails before
                // the earlier Dispose.
                form.Dispose();
                mgr.RemoveRepository(repo, true);
            }
        }
    }
}
