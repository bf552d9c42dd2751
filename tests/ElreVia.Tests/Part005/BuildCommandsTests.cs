/*
 * Tests of the build commands: the project information editor, generating runtime system files for
 * a library marked external, and checking a library against an installed earlier version.
 * MakeLibrary builds each library through the host's --add and --set options, then adds FB_Motor
 * directly, and saves and closes the project so that a command or another host run can open it.
 * Results are read from the message storage, the console and the files written to disk.
 */
using System;
using System.IO;
using System.Linq;
using ElreVia.Tests.Part002;
using PELTELOR.ElreVia.BuildCommands;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.HostProgram;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.ProjectInfoObject;
using Xunit;

namespace ElreVia.Tests.Part005
{
    public class BuildCommandsTests : StProjectTestBase
    {
        /// <summary>
        /// Messages are looked up by category, so each test reads only what its command stored
        /// under that category.
        /// </summary>
        private static IMessageStorage Storage => (IMessageStorage)ComponentModel.Singleton.Resolve(typeof(IMessageStorage), true, false);

        /// <summary>A library project (saved and closed) with project information and FB_Motor of that declaration.</summary>
        private string MakeLibrary(string stFile, string stVersion, string stFbDeclaration)
        {
            string stPath = PathOf(stFile);
            // Project Information must exist before the --set options write its Title, Version and
            // Company. The Folder "F" is the parent that FB_Motor is added under below.
            var (rc, _, error) = RunHost("--project", stPath, "--add", "ProjectInformationObject", "", "Project Information", "--add", "Folder", "", "F",
                "--set", "Project Information", "Title=Motors", "--set", "Project Information", "Version=" + stVersion, "--set", "Project Information", "Company=ACME", "--list-objects");
            Assert.True(rc == 0, error);
            // The host run leaves the library open as the primary project, and the POU is added to
            // that open project.
            IProject project = Engine.Instance.Projects.PrimaryProject;
            var pou = new POU { Declaration = stFbDeclaration, ImplementationText = FbImplementation };
            ObjectMgr.AddObject(project.Handle, Find(project, "F"), Guid.NewGuid(), pou, "FB_Motor", -1);
            project.Save();
            project.Close();
            return stPath;
        }

        [Fact]
        public void ProjectInformationIsMadeInTheTreeAndFilledInItsEditor()
        {
            IProject project = Engine.Instance.Projects.CreateProject(PathOf("lib.library"), true);
            var tree = new ProjectTreeView(null);
            // Adding the project information through the tree gives it the fixed ObjectGuid, not a
            // new guid, so it can be found by that guid.
            Assert.Equal(ProjectInformationObject.ObjectGuid, tree.Add(new ProjectInformationObjectFactory(), null, "Project Information"));
            var editor = (ProjectInformationEditorView)tree.Open((ISVNode)tree.FindNode(ProjectInformationObject.ObjectGuid).Tag);
            var grid = (System.Windows.Forms.DataGridView)editor.Control;
            // Rows 0 and 2 of the editor's grid hold the title and the version, as the assertions
            // on "Title" and "Version" show. Writing a cell changes the stored object directly,
            // with no separate save step.
            grid.Rows[0].Cells[1].Value = "Motors";
            grid.Rows[2].Cells[1].Value = "1.2.3.4";
            var info = (IProjectInfoObject)ObjectMgr.GetObjectToRead(project.Handle, ProjectInformationObject.ObjectGuid).Object;
            Assert.Equal("Motors", info.GetValue("Title"));
            Assert.Equal(new Version(1, 2, 3, 4), ((IVersion)info.GetValue("Version")).ToVersion());
            ((Frame)Engine.Instance.Frame).CloseView(editor);
        }

        [Fact]
        public void GenerateRuntimeSystemFilesWritesTheFilesOrReportsMissingArguments()
        {
            // The declaration of FB_Motor is prefixed with {attribute 'external'}; the generated
            // files below describe this FB.
            string stLibrary = MakeLibrary("Motors.library", "1.2.3.4", "{attribute 'external'}\n" + FbDeclaration);
            Engine.Instance.Projects.OpenProject(stLibrary, new[] { ProjectAttributes.Primary });
            string stOut = PathOf("out");
            var command = new GenerateExtLibM4();
            Assert.True(command.IsVisible(false));

            using (MainWindow window = Host.MainWindows.Show())
            {
                // Path names the output directory and Name the component, and these two name the
                // files: Name=CmpMotors gives CmpMotorsItf.m4 and CmpMotors.c.
                command.ExecuteBatch(new[] { "Path=" + stOut, "Name=CmpMotors", "C=True" });
                // the main window's message view shows what the command stored
                string stCategory = "[" + new GenerateFilesMessageCategory().Text + "] ";
                // Each message view line starts with its category in brackets, so counting lines
                // with that prefix counts the two messages this command stored.
                Assert.Equal(2, window.MessageView.Items.Cast<string>().Count(i => i.StartsWith(stCategory)));
            }

            string m4 = File.ReadAllText(Path.Combine(stOut, "CmpMotorsItf.m4"));
            Assert.Contains("0x01020304", m4);
            // The FB's declared inputs and outputs become the parameters of one API entry, in
            // declaration order, with IEC types mapped to RTS_IEC_ names.
            Assert.Contains("DEF_CLASS_API(`void',`CDECL',`fb_motor',`(RTS_IEC_BOOL bStart, RTS_IEC_INT nSpeed, RTS_IEC_BOOL bRunning)')", m4);
            Assert.Contains("fb_motor", File.ReadAllText(Path.Combine(stOut, "CmpMotors.c")));
            // The two messages are still in storage after the main window is closed.
            Assert.Equal(2, Storage.GetMessages(new GenerateFilesMessageCategory()).Length);

            TextWriter saved = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Leaving out Name is reported on the console, and the command does not throw. An
                // unknown argument such as M4=yes throws ArgumentException instead.
                command.ExecuteBatch(new[] { "Path=" + stOut });
            }
            finally
            {
                Console.SetOut(saved);
            }
            Assert.Contains("The arguments must name the directory (Path=...) and the component (Name=...).", output.ToString());
            Assert.Throws<ArgumentException>(() => command.ExecuteBatch(new[] { "M4=yes" }));
        }

        [Fact]
        public void CheckLibraryCompatibilityAgainstTheInstalledVersion()
        {
            Environment.SetEnvironmentVariable("ELREVIA_LIBRARY_REPOSITORIES", Path.Combine(Folder, "Repositories"));
            var mgr = (ManagedLibraryManager)ComponentModel.Singleton.Resolve(typeof(IManagedLibraryManager), true, false);
            IManagedLibraryRepository repo = mgr.InsertRepository(0, PathOf("repo"), "Test");
            try
            {
                mgr.InstallLibrary(repo, MakeLibrary("Motors1.library", "1.0.0.0", FbDeclaration), false);
                string stCurrent = MakeLibrary("Motors.library", "2.0.0.0", FbDeclaration.Replace("nSpeed : INT", "nSpeed : DINT").Replace("\tbRunning : BOOL; // running\n", ""));
                Engine.Instance.Projects.OpenProject(stCurrent, new[] { ProjectAttributes.Primary });
                var command = new CheckLibraryCompatibility();
                Assert.True(command.Enabled);

                command.ExecuteBatch(new string[0]);

                string[] messages = Storage.GetMessages(new LibraryCompatibilityMessageCategory()).Select(m => m.Severity + " " + m.Text).ToArray();
                // The report is one information line naming both versions, one error for each
                // difference, and a summary whose count, 2, is the number of errors before it.
                Assert.Equal(new[]
                {
                    "Information Checking the current project (version 2.0.0.0) against the library Motors, version 1.0.0.0...",
                    "Error 'FB_Motor.nSpeed': type DINT instead of INT",
                    "Error 'FB_Motor.bRunning' is missing",
                    "Information Compatibility check complete: 2 warning(s) and error(s).",
                }, messages);
                // Comparing against the installed version leaves only the current project open.
                Assert.Single(Engine.Instance.Projects.Projects);
            }
            finally
            {
                mgr.RemoveRepository(repo, true);
            }
        }

        [Fact]
        public void CheckLibraryCompatibilitySaysSoWhenNoOtherVersionIsInstalled()
        {
            Environment.SetEnvironmentVariable("ELREVIA_LIBRARY_REPOSITORIES", Path.Combine(Folder, "Repositories"));
            // No library is installed in this fresh repository location, so the check has nothing
            // to compare with. The check reports that as information and the host exits with 0.
            var (rc, output, error) = RunHost("--project", MakeLibrary("Motors.library", "2.0.0.0", FbDeclaration), "--run", "project", "checklibrarycompatibility");
            Assert.True(rc == 0, error);
            Assert.Contains("Information: No other version of this library is installed: there is nothing to compare with.", output);
        }
    }
}
