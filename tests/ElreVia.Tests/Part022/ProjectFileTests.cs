/*
 * Runs the host program with command-line arguments through RunHost and checks its exit code,
 * output and error text, along with the saved project file itself. Projects are created and saved,
 * reopened and changed, inspected as a zip archive, and listed again. Other tests check that a
 * file that is not a project is refused, that bad --add arguments fail, and that a
 * password-protected project opens only with its password. CloseAll between runs makes each run
 * open the file again.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using Xunit;

namespace ElreVia.Tests.Part022
{
    public class ProjectFileTests : ProjectTestBase
    {
        /// <summary>
        /// The expected end of --list-objects output: one line per object, showing the name and
        /// then the type in parentheses, indented two spaces per level. F2's child A is added in
        /// the second run.
        /// </summary>
        private const string Tree = "F1 (FolderObject)\n  Sub (FolderObject)\nF2 (FolderObject)\n  A (FolderObject)\n";

        [Fact]
        public void NewProjectAddSaveReopenKeepsObjects()
        {
            string stPath = PathOf("p.project");
            // Each --add takes a type, a parent path (empty means top level) and a name; both
            // "Folder" and "FolderObject" are accepted as type names.
            var (rc, output, error) = RunHost("--project", stPath, "--add", "Folder", "", "F1", "--add", "FolderObject", "F1", "Sub",
                "--add", "Folder", "", "F2", "--save");
            Assert.True(rc == 0, error);
            Assert.Contains("Created new project", output);
            CloseAll();

            // Reopened, changed and saved over itself (the file opened for verification is closed).
            (rc, output, error) = RunHost("--project", stPath, "--add", "Folder", "F2", "A", "--list-objects");
            Assert.True(rc == 0, error);
            IProject project = Engine.Instance.Projects.PrimaryProject;
            // Opening the file with no sharing succeeds only if the host holds no handle on it
            // after loading.
            using (new FileStream(stPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                // The file read for verification and loading is not held open.
            }
            Assert.Null(OwnObjectMgr.GetVerificationInformation(project.Handle).Certs);
            Assert.False(OwnObjectMgr.GetVerificationInformation(project.Handle).IsSigned);
            // Nested objects are found by a dotted path; the object is taken for modification and
            // committed with SetObject.
            IMetaObject sub = ObjectMgr.GetObjectToModify(project.Handle, Find(project, "F1.Sub"));
            Guid viewGuid = Guid.NewGuid();
            ((IFolderObject)sub.Object).StructuredViewGuid = viewGuid;
            ObjectMgr.SetObject(sub, true);
            project.Save();
            // The project is not signed, so saving writes no signature file next to it.
            Assert.False(File.Exists(stPath + ".signature"));
            CloseAll();

            using (ZipArchive zip = ZipFile.OpenRead(stPath))
            {
                // The four folders (F1, Sub, F2 and A) give four .meta and four .object entries.
                Assert.Equal(4, zip.Entries.Count(e => e.Name.EndsWith(".meta")));
                Assert.Equal(4, zip.Entries.Count(e => e.Name.EndsWith(".object")));
                Assert.Contains(zip.Entries, e => e.Name == "PROFILE7.auxiliary");
            }
            (rc, output, error) = RunHost("--project", stPath, "--list-objects");
            Assert.True(rc == 0, error);
            // EndsWith skips the earlier output lines, and carriage returns are removed so the
            // comparison works with Windows line endings.
            Assert.EndsWith(Tree, output.Replace("\r", ""));
            project = Engine.Instance.Projects.PrimaryProject;
            // The view GUID set on Sub survives saving and reopening.
            Assert.Equal(viewGuid, ((IFolderObject)ObjectMgr.GetObjectToRead(project.Handle, Find(project, "F1.Sub")).Object).StructuredViewGuid);
            ObjectMgr.GetProfile(project.Handle, out Profile profile, out string stProfileName);
            Assert.Equal(Profile.Current.Name, stProfileName);
        }

        [Fact]
        public void FileThatIsNoProjectIsRefused()
        {
            string stPath = PathOf("notes.project");
            File.WriteAllText(stPath, "not a zip archive");
            var (rc, output, error) = RunHost("--project", stPath, "--list-objects");
            Assert.Equal(1, rc);
            Assert.Contains("not a project file", error);
            // When the open is refused, no project is left open.
            Assert.Empty(Engine.Instance.Projects.Projects);
        }

        [Fact]
        public void AddWithUnknownTypeOrParentFails()
        {
            var (rc, _, error) = RunHost("--project", PathOf("q.project"), "--add", "NoSuchType", "", "X", "--list-objects");
            Assert.Equal(1, rc);
            Assert.Contains("NoSuchType", error);
            (rc, _, error) = RunHost("--add", "Folder", "Missing", "X", "--list-objects");
            Assert.Equal(1, rc);
            Assert.Contains("'Missing'", error);
            (rc, _, error) = RunHost("--add", "Folder", "", "X", "--add", "Folder", "", "x", "--list-objects");
            Assert.Equal(1, rc);
            Assert.Contains("exists already", error);
        }

        [Fact]
        public void PasswordProtectedProjectOpensOnlyWithItsPassword()
        {
            string stPath = PathOf("secret.project");
            var (rc, _, error) = RunHost("--password", "pw1", "--project", stPath, "--add", "Folder", "", "Hidden", "--save");
            Assert.True(rc == 0, error);
            CloseAll();
            byte[] head = File.ReadAllBytes(stPath).Take(2).ToArray();
            // A zip archive starts with "PK"; the protected file does not, so it is not stored as
            // a plain zip.
            Assert.NotEqual(new byte[] { (byte)'P', (byte)'K' }, head);

            (rc, _, error) = RunHost("--password", "wrong", "--project", stPath, "--list-objects");
            Assert.Equal(1, rc);
            Assert.Contains("password", error);
            // A wrong password ends with exit code 1 and leaves no project open.
            Assert.Empty(Engine.Instance.Projects.Projects);
            CloseAll();

            (rc, _, error) = RunHost("--project", stPath, "--list-objects");
            Assert.Equal(1, rc);
            // Without --password the open is cancelled rather than prompting.
            Assert.Contains("Cancelled", error);

            string output;
            (rc, output, error) = RunHost("--password", "pw1", "--project", stPath, "--list-objects");
            Assert.True(rc == 0, error);
            Assert.Contains("Hidden (FolderObject)", output);
        }
    }
}
