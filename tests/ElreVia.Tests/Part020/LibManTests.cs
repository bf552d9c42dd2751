/*
 * Exercises the library manager end to end against a private repository in a fresh temp folder per
 * test instance. The constructor closes any open projects, creates a manager and puts the
 * repository first; Dispose removes the repository, closes projects and deletes the folder.
 * Helpers build library projects with project information, save compiled libraries, list zip
 * entries and patch private statics by reflection. Several tests swap process-wide state
 * (providers in the dependency bag, environment variables, the component root folder, the target
 * settings file) and put it back in finally blocks, because other tests in the same collection
 * share it.
 */
using System;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.HostProgram;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.ProjectInfoObject;
using Xunit;

namespace ElreVia.Tests.Part020
{
    /// <summary>The library manager through its own classes: a repository in a folder of its own
    /// (first in the list), library files made as library projects.</summary>
    [Collection("Projects")]
    public class LibManTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder through the Guid, so files left by one test
        /// cannot be seen by the next.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ElreVia.Tests.Part020." + Guid.NewGuid().ToString("N"));
        private readonly ManagedLibraryManager _mgr;
        private readonly IManagedLibraryRepository _repo;

        /// <summary>
        /// The static constructor runs once, before the first instance, so the manager created in
        /// the constructor already reads the repository list from this fixed temp path, which is
        /// shared across instances and runs.
        /// </summary>
        static LibManTests()
        {
            Environment.SetEnvironmentVariable("ELREVIA_LIBRARY_REPOSITORIES", Path.Combine(Path.GetTempPath(), "ElreVia.Tests.Part020.Repositories"));
        }

        public LibManTests()
        {
            Directory.CreateDirectory(_folder);
            // Projects left open by an earlier test would otherwise still be in the engine's
            // project list when this test creates or opens its own.
            CloseAll();
            _mgr = new ManagedLibraryManager();
            _repo = _mgr.InsertRepository(0, Path.Combine(_folder, "repo"), "Test");
        }

        public void Dispose()
        {
            // The repository is removed before the folder is deleted, so the manager no longer
            // lists a folder that is about to vanish.
            _mgr.RemoveRepository(_repo, true);
            CloseAll();
            // An IOException here is swallowed so that a file still held open does not turn a
            // passed test into a failure.
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        private static void CloseAll()
        {
            // Closing each project removes it from the engine, so the next OpenOrCreate or
            // CreateProject starts from a clean list.
            foreach (IProject project in Engine.Instance.Projects.Projects)
                project.Close();
        }

        /// <summary>Saves a library project with title, version and company (and the given
        /// library in its pool library manager) and closes it.</summary>
        private string MakeLibrary(string stFile, string stTitle, string stVersion, string stCompany, string stDependency = null)
        {
            // The file is saved into the test folder, not into the repository; InstallLibrary
            // copies it from here later.
            string stPath = Path.Combine(_folder, stFile);
            IProject project = Engine.Instance.Projects.CreateProject(stPath, true);
            var info = new ProjectInformationObject();
            info.SetValue("Title", stTitle);
            info.SetValue("Version", new VersionImpl(new Version(stVersion)));
            info.SetValue("Company", stCompany);
            // Without this object the later install fails with
            // ManagedLibraryNoProjectInfoException, as
            // FilesThatAreNoLibraryAreRefusedWithTheReason shows.
            Projects.ObjectManager.AddObject(project.Handle, Guid.Empty, ProjectInformationObject.ObjectGuid, info, "Project Information", -1);
            if (stDependency != null)
            {
                // The library manager must exist before the dependency is loaded, so that
                // LoadLibrary with parent Guid.Empty has a root manager to put it in; the
                // dependency then shows up in the installed library's Dependencies.
                Guid libMan = Projects.Add(project.Handle, "LibManObjectFactory", "", "Library Manager");
                new LibraryLoader().LoadLibrary(stDependency, project.Handle, Guid.Empty, false);
                Assert.NotEqual(Guid.Empty, libMan);
            }
            // Closing after saving leaves the file free for InstallLibrary and keeps the engine's
            // project list empty for the caller.
            project.Save();
            project.Close();
            return stPath;
        }

        [Fact]
        public void LibraryManagerIsAddedOnceSavedAndReopened()
        {
            string stPath = Path.Combine(_folder, "p.project");
            IProject project = Projects.OpenOrCreate(stPath);
            Guid libMan = Projects.Add(project.Handle, "Library Manager", "", "Library Manager");
            // A second Library Manager under the same parent is refused with an ArgumentException,
            // so the Guid from the first Add stays the only one.
            Assert.Throws<ArgumentException>(() => Projects.Add(project.Handle, "Library Manager", "", "Second"));
            // LoadLibrary returns the display name of the added entry; Util is not installed in
            // this test, yet the reference is still recorded.
            Assert.Equal("Util, 1.0.0.0 (ACME)", new LibraryLoader().LoadLibrary("Util, 1.0.0.0 (ACME)", project.Handle, Guid.Empty, false));
            project.Save();
            CloseAll();

            // Reopening after CloseAll reads the object back from the saved file, so the asserts
            // below check what was persisted, not the in-memory object.
            project = Projects.OpenOrCreate(stPath);
            var lmo = (ILibManObject)Projects.ObjectManager.GetObjectToRead(project.Handle, libMan).Object;
            Assert.Equal(new[] { "Util, 1.0.0.0 (ACME)" }, lmo.GetAllLibraries(false).Select(i => i.Name));
            Assert.Equal("Util", lmo[0].Namespace);
        }

        [Fact]
        public void InstallFindListUninstall()
        {
            string stBase = MakeLibrary("Base.library", "Base", "2.0.0.0", "ACME");
            string stUtil = MakeLibrary("Util.library", "Util", "1.0.0.0", "ACME", "Base, 2.0.0.0 (ACME)");

            // Util is installed before its dependency Base, so installing does not require
            // dependencies to be present already.
            IManagedLibrary util = _mgr.InstallLibrary(_repo, stUtil, false);
            _mgr.InstallLibrary(_repo, stBase, false);
            Assert.Equal("Util, 1.0.0.0 (ACME)", util.DisplayName);
            // FindLibrary also reports through the out parameter which repository held the match.
            Assert.Same(util, _mgr.FindLibrary("Util, 1.0.0.0 (ACME)", out IManagedLibraryRepository found));
            Assert.Same(_repo, found);
            // The lookup ignores case and "*" stands for any version, so this pattern finds the
            // only Util version installed so far.
            Assert.Same(util, _mgr.FindLibrary("util, * (acme)", out _));
            Assert.Equal(new[] { "Base, 2.0.0.0 (ACME)" }, util.Dependencies);
            // The count is per repository and counts each installed version on its own.
            Assert.Equal(2, _mgr.GetLibraryCount(_repo));

            // a second install of the same version is refused, or kept when the query says no
            Assert.Throws<InstallLibraryVersionAlreadyExists>(() => _mgr.InstallLibrary(_repo, stUtil, false));
            // With a query delegate instead of a flag, a false answer keeps the installed library
            // and returns that same instance instead of throwing.
            Assert.Same(util, _mgr.InstallLibrary(_repo, stUtil, () => false));

            // a second version installs beside the first; uninstalling one leaves the other
            IManagedLibrary util2 = _mgr.InstallLibrary(_repo, MakeLibrary("Util.library", "Util", "2.0.0.0", "ACME"), false);
            // Both versions are now installed beside each other and each is found by its exact
            // version string.
            Assert.Same(util2, _mgr.FindLibrary("Util, 2.0.0.0 (ACME)", out _));
            Assert.Same(util, _mgr.FindLibrary("Util, 1.0.0.0 (ACME)", out _));

            _mgr.UninstallLibrary(_repo, util);
            // Only the uninstalled version disappears; the wildcard lookup below now lands on
            // version 2.
            Assert.Null(_mgr.FindLibrary("Util, 1.0.0.0 (ACME)", out _));
            Assert.Same(util2, _mgr.FindLibrary("util, * (acme)", out _));
            // GetFilePath still gives a path for the uninstalled library, so its directory can be
            // checked to be gone from disk.
            Assert.False(Directory.Exists(Path.GetDirectoryName(_mgr.GetFilePath(util))));
        }

        [Fact]
        public void BuildWithALibraryThatHasDependenciesChecksTheirNamespacesToo()
        {
            _mgr.InstallLibrary(_repo, MakeLibrary("Base.library", "Base", "2.0.0.0", "ACME"), false);
            _mgr.InstallLibrary(_repo, MakeLibrary("Util.library", "Util", "1.0.0.0", "ACME", "Base, 2.0.0.0 (ACME)"), false);
            // Program.Run takes a sequence of command-line switches: --add takes a type, a dotted
            // parent path and a name, --save writes the project, and everything after "--" goes to
            // the command named by --run. Exit code 0 means every step succeeded.
            Assert.Equal(0, Program.Run(new[] { "--project", Path.Combine(_folder, "p.project"), "--add", "Device", "", "Dev", "--add", "PlcLogic", "Dev", "Plc",
                "--add", "ApplicationObject", "Dev.Plc", "App", "--add", "Library Manager", "Dev.Plc.App", "Library Manager", "--save",
                "--run", "librarymanager", "addlibrary", "--", "AddLibraryInfo", "Util, 1.0.0.0 (ACME)", "" }));
            // The message storage is a shared component, so the build messages of the following
            // Run calls can be read from it.
            var storage = (IMessageStorage)PELTELOR.ElreVia.Core.ComponentModel.ComponentModel.Singleton.Resolve(typeof(IMessageStorage), true, false);
            // No --project is given here, so the build relies on the project opened by the
            // previous call still being open.
            Assert.Equal(0, Program.Run(new[] { "--run", "build" }));
            // An empty build category means Util and its dependency Base produced no namespace
            // conflict yet.
            Assert.Empty(storage.GetMessages(BuildMessageCategory.Instance));

            // A POU named Base clashes only with the dependency's namespace, not with Util's, so
            // the message proves dependencies are checked too.
            Assert.Equal(0, Program.Run(new[] { "--add", "POU", "Dev.Plc.App", "Base", "--run", "build" }));
            Assert.Contains("The name Base is also the namespace of the library Base, 2.0.0.0 (ACME).", storage.GetMessages(BuildMessageCategory.Instance).Select(m => m.Text));
        }

        [Fact]
        public void FilesThatAreNoLibraryAreRefusedWithTheReason()
        {
            string stText = Path.Combine(_folder, "readme.txt");
            File.WriteAllText(stText, "text");
            // The extension is checked first: a text file is refused before its content is read.
            Assert.Throws<ManagedLibraryWrongExtensionException>(() => _mgr.InstallLibrary(_repo, stText, false));

            string stNoZip = Path.Combine(_folder, "broken.library");
            File.WriteAllText(stNoZip, "no project");
            // A file with the right extension but content that is no project archive fails at
            // loading, with its own exception type.
            Assert.Throws<ManagedLibraryLoadException>(() => _mgr.InstallLibrary(_repo, stNoZip, false));

            string stNoInfo = Path.Combine(_folder, "noinfo.library");
            IProject project = Engine.Instance.Projects.CreateProject(stNoInfo, true);
            project.Save();
            project.Close();
            // A valid library project with no Project Information object is refused, and the
            // exception carries the reason as an enum value.
            var ex = Assert.Throws<ManagedLibraryNoProjectInfoException>(() => _mgr.InstallLibrary(_repo, stNoInfo, false));
            Assert.Equal(ELibManExceptionReason.NO_PROJECT_INFO, ex.Reason);
            // None of the three failed installs left a library behind in the repository.
            Assert.Equal(0, _mgr.GetLibraryCount(_repo));
        }

        /// <summary>Makes the library project Comp (with Base in its pool) primary and saves it as
        /// compiled library at stFile.</summary>
        private string SaveCompiled(string stFile, bool bWithInfo = true, string stThumbprint = null)
        {
            // Every call creates the library project at the same Comp.library path; only the
            // compiled output file name differs between calls.
            string stCompiled = Path.Combine(_folder, stFile);
            IProject project = Engine.Instance.Projects.CreateProject(Path.Combine(_folder, "Comp.library"), true);
            if (bWithInfo)
            {
                var info = new ProjectInformationObject();
                info.SetValue("Title", "Comp");
                info.SetValue("Version", new VersionImpl(new Version("1.2.0.0")));
                info.SetValue("Company", "ACME");
                Projects.ObjectManager.AddObject(project.Handle, Guid.Empty, ProjectInformationObject.ObjectGuid, info, "Project Information", -1);
            }
            // Base is referenced but never installed in these tests, yet it is written into the
            // compiled library's dependency list, as asserted in the first compiled-library test.
            Projects.Add(project.Handle, "LibManObjectFactory", "", "Library Manager");
            new LibraryLoader().LoadLibrary("Base, 2.0.0.0 (ACME)", project.Handle, Guid.Empty, false);
            // The try/finally closes the project even when saving throws, which the no-information
            // case relies on so later tests do not find Comp.library still open.
            try
            {
                // The method saves the primary project, which here is the project just created;
                // the thumbprint selects signing, and null or an empty string configure none.
                _mgr.SavePrimaryProjectAsCompiledLibrary(stCompiled, stThumbprint, null);
            }
            finally
            {
                project.Close();
            }
            return stCompiled;
        }

        /// <summary>
        /// Returns entry names without their folder parts, since ZipArchiveEntry.Name is only the
        /// last segment of FullName.
        /// </summary>
        private static string[] EntryNames(string stPath)
        {
            using (var zip = System.IO.Compression.ZipFile.OpenRead(stPath))
                return zip.Entries.Select(e => e.Name).ToArray();
        }

        [Fact]
        public void SavedAsCompiledLibraryUnsignedInstallsAndLoadsAgain()
        {
            string stCompiled = SaveCompiled("Comp.compiled-library");
            string[] entries = EntryNames(stCompiled);
            // The Guid is turned into text in its default hyphenated form, so the entry name
            // matches only if the saver names the entry the same way.
            Assert.Contains(ProjectInformationObject.ObjectGuid + ".meta", entries);
            Assert.Contains("__languagemodel.auxiliary", entries);
            // An unsigned save writes no entry whose name mentions a signature or a public key.
            Assert.DoesNotContain(entries, e => e.Contains("signature") || e.Contains("public"));
            // An empty thumbprint configures none: the same format.
            Assert.Contains("__languagemodel.auxiliary", EntryNames(SaveCompiled("Empty.compiled-library", true, string.Empty)));

            // A compiled library installs through the same call as a source library and keeps
            // title, version, company and dependencies.
            IManagedLibrary lib = _mgr.InstallLibrary(_repo, stCompiled, false);
            Assert.Equal("Comp, 1.2.0.0 (ACME)", lib.DisplayName);
            Assert.Equal(new[] { "Base, 2.0.0.0 (ACME)" }, lib.Dependencies);
            Assert.True(((IManagedLibrary10)lib).IsCompiledLibrary());
            // The installed compiled file opens as a library project and still contains the
            // Project Information object.
            IProject loaded = Engine.Instance.Projects.OpenProject(_mgr.GetFilePath(lib), new[] { ProjectAttributes.Library });
            Assert.True(Projects.ObjectManager.ExistsObject(loaded.Handle, ProjectInformationObject.ObjectGuid));
        }

        [Fact]
        public void WithoutSecurityManagerTheNewFormatIsSavedUnsigned_WithoutProjectInfoNothingIsSaved()
        {
            // The manager's dependencies sit in a private static lazy field; reflection reaches
            // the bag so a single provider can be swapped for this test.
            object bag = ((Lazy<DependencyBag>)typeof(APEnvironment).GetField("s_bag", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Value;
            var provider = typeof(DependencyBag).GetProperty("SecurityMgrProvider");
            object security = provider.GetValue(bag);
            // With a provider whose Value is null, saving has no security manager to work with.
            provider.SetValue(bag, new NoSecurityManager());
            try
            {
                string[] entries = EntryNames(SaveCompiled("Comp.compiled-library"));
                // Without a security manager the language model entry gets the "2" name, unlike
                // the entry asserted in the unsigned test, and still no signature entry.
                Assert.Contains("__languagemodel2.auxiliary", entries);
                Assert.DoesNotContain(entries, e => e.Contains("signature"));
            }
            finally
            {
                // The original provider goes back in finally, because the bag is process-wide and
                // later tests need the real security manager.
                provider.SetValue(bag, security);
            }
            // Saving without project information throws, and the check below shows no partial file
            // is left at the target path.
            Assert.Throws<ManagedLibraryNoProjectInfoException>(() => SaveCompiled("NoInfo.compiled-library", false));
            Assert.False(File.Exists(Path.Combine(_folder, "NoInfo.compiled-library")));
        }

        /// <summary>
        /// Supplies the security manager provider slot with a provider whose Value is always null.
        /// </summary>
        private sealed class NoSecurityManager : PELTELOR.ElreVia.Core.ComponentModel.ISharedSingleInstanceProvider<PELTELOR.ElreVia.Core.Security.ISecurityManager5>
        {
            public PELTELOR.ElreVia.Core.Security.ISecurityManager5 Value => null;
        }

        [Fact]
        public void LibrariesAndPlaceholdersLoadIntoAnApplication()
        {
            _mgr.InstallLibrary(_repo, MakeLibrary("Util.library", "Util", "1.0.0.0", "ACME"), false);
            // The library manager is placed under Device, PlcLogic and Application, so loads into
            // the application use the application's Guid as parent.
            IProject project = Projects.OpenOrCreate(Path.Combine(_folder, "app.project"));
            Projects.Add(project.Handle, "Device", "", "Dev");
            Projects.Add(project.Handle, "PlcLogic", "Dev", "Plc");
            Guid app = Projects.Add(project.Handle, "ApplicationObject", "Dev.Plc", "App");
            Guid libMan = Projects.Add(project.Handle, "Library Manager", "Dev.Plc.App", "Library Manager");
            var loader = new LibraryLoader();

            Assert.Equal("Util, 1.0.0.0 (ACME)", loader.LoadLibrary("Util, 1.0.0.0 (ACME)", project.Handle, app, false));
            // Loading the same library again with different case does not add a second entry; the
            // count below is 2 only because of the placeholder.
            loader.LoadLibrary("util, 1.0.0.0 (acme)", project.Handle, app, false);
            Assert.Equal("Util, 1.0.0.0 (ACME)", loader.LoadPlaceholderLibrary("P1", "Util, * (ACME)", project.Handle, app, Guid.Empty, true));
            // With parent Guid.Empty the project root has no library manager in this test, so the
            // load returns null.
            Assert.Null(loader.LoadLibrary("Util, 1.0.0.0 (ACME)", project.Handle, Guid.Empty, false));

            var lmo = (LibManObject)Projects.ObjectManager.GetObjectToRead(project.Handle, libMan).Object;
            Assert.Equal(2, lmo.Count);
            var placeholder = (IPlaceholderLibManItem)lmo[1];
            Assert.True(((LibManItem)placeholder).SystemLibrary);
            Assert.Equal("Util", lmo[1].Namespace);
            // Both the plain entry and the resolved placeholder point to Util, so the
            // referenced-library list holds the name twice.
            Assert.Equal(new[] { "Util, 1.0.0.0 (ACME)", "Util, 1.0.0.0 (ACME)" }, loader.GetReferencedLibraries(project.Handle, app, "Util", "ACME"));

            // Changes go through GetObjectToModify and then SetObject; the object from
            // GetObjectToRead is only for reading.
            IMetaObject mo = Projects.ObjectManager.GetObjectToModify(project.Handle, libMan);
            ((LibManObject)mo.Object).SetRedirectedPlaceholderResolution("P1", "Other, 3.0.0.0 (ACME)");
            Projects.ObjectManager.SetObject(mo, true, null);
            // A redirection set on the manager wins over the default and over the installed match,
            // and the out flag reports that it was used.
            Assert.Equal("Other, 3.0.0.0 (ACME)", loader.ResolvePlaceholderLibrary(project.Handle, app, "P1", "Util, * (ACME)", true, Guid.Empty, out _, out bool bRedirected));
            Assert.True(bRedirected);

            // Placeholder and plain library each have their own unload call; after both the
            // manager lists no library.
            loader.UnloadSystemPlaceholderLibrary("P1", project.Handle, app, Guid.Empty);
            loader.UnloadSystemLibrary("Util, 1.0.0.0 (ACME)", project.Handle, app);
            Assert.Empty(((ILibManObject)Projects.ObjectManager.GetObjectToRead(project.Handle, libMan).Object).GetAllLibraries(false));
        }

        [Fact]
        public void PlaceholderResolvesThroughProfileForCompilerVersionAndExportImport()
        {
            var profile = (ILibraryProfileManager3)_mgr.LibraryProfileMgr;
            // Two entries for the same placeholder differ only in their compiler version
            // attribute.
            string xml = "<LibraryProfile><Resolution PlaceholderName=\"P1\" CompilerVersion=\"0.0.0.0-0.0.0.1\">Old, 1.0.0.0 (ACME)</Resolution>"
                + "<Resolution PlaceholderName=\"P1\" CompilerVersion=\"1.0.0.0\">Util, 1.0.0.0 (ACME)</Resolution></LibraryProfile>";
            using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)))
                profile.Import(stream, null, out ILibraryProfileEntry[] entries, out _, out _);
            Assert.Equal("Util, 1.0.0.0 (ACME)", profile.Resolve("P1")?.Resolution);
            // The imported profile is written as LibraryProfile.xml into the root folder of the
            // test repository, which is the first in the list.
            Assert.True(File.Exists(Path.Combine(_repo.RootFolder, "LibraryProfile.xml")));

            // Handle -1 and Guid.Empty name no project and no library manager, so the profile is
            // the only source of the resolution; the result is not a redirection.
            string stResolved = new LibraryLoader().ResolvePlaceholderLibrary(-1, Guid.Empty, "P1", "Default, 1.0.0.0 (ACME)", true,
                Guid.Empty, out string stInfo, out bool bRedirected);
            Assert.Equal("Util, 1.0.0.0 (ACME)", stResolved);
            Assert.False(bRedirected);
            // A placeholder the profile does not know falls back to the default passed in.
            Assert.Equal("Default, 1.0.0.0 (ACME)", new LibraryLoader().ResolvePlaceholderLibrary(-1, Guid.Empty, "Unknown", "Default, 1.0.0.0 (ACME)", true, Guid.Empty, out _, out _));

            using (var stream = new MemoryStream())
            {
                // Export writes the entries given to it; both P1 entries come back with their
                // compiler versions exactly as imported.
                profile.Export(stream, profile.GetEntries("P1"));
                string stXml = System.Text.Encoding.UTF8.GetString(stream.ToArray());
                Assert.Contains("CompilerVersion=\"1.0.0.0\"", stXml);
                Assert.Contains("CompilerVersion=\"0.0.0.0-0.0.0.1\"", stXml);
            }
        }

        [Fact]
        public void BlacklistedLibraryIsQuarantined()
        {
            _mgr.InstallLibrary(_repo, MakeLibrary("Bad.library", "Bad", "1.0.0.0", "ACME"), false);
            // The blacklist lives in the profile manager, which outlives the test, so the entry is
            // removed again in finally.
            _mgr.LibraryProfileMgr.Blacklist.Add("Bad, 1.0.0.0 (ACME)");
            try
            {
                // One message is returned for each library moved, here exactly one.
                string[] messages = _mgr.MoveBlacklistLibrariesIntoQuarantine(null);
                Assert.Single(messages);
                Assert.Null(_mgr.FindLibrary("Bad, 1.0.0.0 (ACME)", out _));
                // The quarantine folder sits beside the repository folder in the test folder and
                // is laid out as repository name, company, title and version.
                Assert.True(Directory.Exists(Path.Combine(_folder, "Quarantine", "Test", "ACME", "Bad", "1.0.0.0")));
            }
            finally
            {
                _mgr.LibraryProfileMgr.Blacklist.Remove("Bad, 1.0.0.0 (ACME)");
            }
        }

        [Fact]
        public void CorruptLibraryFolderIsReportedAndDeleted()
        {
            IManagedLibrary good = _mgr.InstallLibrary(_repo, MakeLibrary("Good.library", "Good", "1.0.0.0", "ACME"), false);
            // A library folder is laid out as company, title and version under the repository
            // root; this one is made by hand.
            string stCorrupt = Path.Combine(_repo.RootFolder, "ACME", "Broken", "1.0.0.0");
            Directory.CreateDirectory(stCorrupt);
            // The file has a library extension but its content is a single character, so it cannot
            // be read as a library.
            File.WriteAllText(Path.Combine(stCorrupt, "Broken.library"), "x");

            // CheckConsistency returns false and one message for the one broken folder; the good
            // library raises none.
            Assert.False(_mgr.CheckConsistency(_repo, out string[] messages));
            Assert.Single(messages);
            // The checker works over all repositories and keeps what it found, so
            // DeleteCorruptedLibraries removes exactly the reported folders.
            IRepositoryConsistencyChecker checker = _mgr.GetRepositoryConsistencyChecker();
            var reported = checker.CheckConsistencyOfAllRepositories().ToArray();
            Assert.Contains(reported, m => m.Text.Contains("Broken.library"));
            checker.DeleteCorruptedLibraries();
            Assert.False(Directory.Exists(stCorrupt));
            Assert.True(_mgr.CheckConsistency(_repo, out _));
            // Deleting the broken folder left the good library installed and findable.
            Assert.NotNull(_mgr.FindLibrary(good.DisplayName, out _));
        }

        /// <summary>
        /// Writes a private static field by reflection; used to clear a cached value so the next
        /// access reads the settings again.
        /// </summary>
        private static void SetStatic(Type type, string stField, object value)
            => type.GetField(stField, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, value);

        /// <summary>
        /// Starts the program directly without the shell and blocks until it exits; the exit code
        /// is not checked.
        /// </summary>
        private static void Run(string stFile, string stArguments)
        {
            using (var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(stFile, stArguments) { UseShellExecute = false }))
                process.WaitForExit();
        }

        [Fact]
        public void DocumentationIsFoundOrMadeByTheConfiguredToolAndIndexed()
        {
            // The manifest gives the library version and the relative location of the index page
            // inside the documentation folder.
            const string stManifest = "{\"library\":{\"version\":\"1.0.0.0\"},\"inventory\":{\"label\":{\"index\":{\"location\":\"pages/index.html\"}}}}";
            string stRoot = PELTELOR.ElreVia.Core.Components.ComponentManager.Singleton.RootFolder;
            Directory.CreateDirectory(Path.Combine(_folder, "Settings"));
            // The settings file lies under the root folder's Settings directory; the relative
            // location "../LibDoc" is taken from there and lands in the test folder's LibDoc, as
            // the path below expects.
            File.WriteAllText(Path.Combine(_folder, "Settings", "RepositoryLocations.ini"), "[Default]\nLibrary Documentation=../LibDoc\n");
            PELTELOR.ElreVia.Core.Components.ComponentManager.Singleton.RootFolder = _folder;
            // Clearing the cached repository location makes the provider read the file just
            // written instead of an earlier value.
            SetStatic(typeof(DocumentationProvider), "s_stRepositoryLocation", null);
            try
            {
                ILibraryDocumentationProvider docs = _mgr.DocumentationProvider;
                _mgr.InstallLibrary(_repo, MakeLibrary("Old.library", "Old", "1.0.0.0", "ACME"), false);
                // Existing documentation is looked up under LibDoc by company, title, version and
                // a "Default" folder.
                string stExisting = Path.Combine(_folder, "LibDoc", "ACME", "Old", "1.0.0.0", "Default");
                Directory.CreateDirectory(stExisting);
                File.WriteAllText(Path.Combine(stExisting, "manifest.json"), stManifest);
                // The found Uri is the manifest's index location joined to the documentation
                // folder; the version comes from the manifest.
                Uri found = docs.TryGetLibraryDocumentation("Old, 1.0.0.0 (ACME)", Guid.Empty, out bool bFound, out Version version);
                Assert.True(bFound);
                Assert.Equal(new Version(1, 0, 0, 0), version);
                Assert.Equal(Path.Combine(stExisting, "pages", "index.html"), found.LocalPath);

                // the tool gets the JSON export of the open library project and writes the documentation archive
                IManagedLibrary gen = _mgr.InstallLibrary(_repo, MakeLibrary("Gen.library", "Gen", "1.0.0.0", "ACME"), false);
                // The library project is opened so the tool can be given the JSON export of the
                // open project.
                Engine.Instance.Projects.OpenProject(_mgr.GetFilePath(gen), new[] { ProjectAttributes.Library });
                string stResult = Path.Combine(_folder, "result.lmd");
                // The prepared archive holds the same manifest and an index page and is what the
                // tool hands back as its result.
                using (var zip = System.IO.Compression.ZipFile.Open(stResult, System.IO.Compression.ZipArchiveMode.Create))
                {
                    using (var writer = new StreamWriter(zip.CreateEntry("manifest.json").Open()))
                        writer.Write(stManifest);
                    using (var writer = new StreamWriter(zip.CreateEntry("pages/index.html").Open()))
                        writer.Write("<html/>");
                }
                string stTool = Path.Combine(_folder, "libdoc");
                // The script checks that its first argument is "make" and that the file named by
                // the second contains the text "Project Information", then copies the prepared
                // archive to the path in the third argument; if a check fails nothing is copied.
                File.WriteAllText(stTool, "#!/bin/sh\n[ \"$1\" = make ] && grep -q '\"Project Information\"' \"$2\" && cp '" + stResult + "' \"$3\"\n");
                // The script must be marked executable before it can be started, which needs
                // chmod, so this test needs a Unix-like system.
                Run("chmod", "+x " + stTool);
                Environment.SetEnvironmentVariable("ELREVIA_LIBDOC_EXECUTABLE", stTool);
                Uri made = docs.GetLibraryDocumentation("Gen, 1.0.0.0 (ACME)", Guid.Empty, false, null);
                // The archive the tool returns is unpacked into the same LibDoc layout as existing
                // documentation, with the index page at its manifest location.
                Assert.Equal(Path.Combine(_folder, "LibDoc", "ACME", "Gen", "1.0.0.0", "Default", "pages", "index.html"), made.LocalPath);
                Assert.True(File.Exists(made.LocalPath));

                Environment.SetEnvironmentVariable("ELREVIA_LIBDOC_EXECUTABLE", Path.Combine(_folder, "missing"));
                // Once the configured executable does not exist, generating documentation throws
                // this exception.
                Assert.Throws<DocumentationScriptingNotAvailableException>(() => docs.GetLibraryDocumentation("Gen, 1.0.0.0 (ACME)", Guid.Empty, true, null));
                // A library that is not installed is refused with its own exception.
                Assert.Throws<ManagedLibraryNotInstalledException>(() => docs.GetLibraryDocumentation("None, 1.0.0.0 (ACME)", Guid.Empty, false, null));
            }
            finally
            {
                // All three changes are undone so later tests see the normal root folder, no tool
                // and no cached location.
                Environment.SetEnvironmentVariable("ELREVIA_LIBDOC_EXECUTABLE", null);
                PELTELOR.ElreVia.Core.Components.ComponentManager.Singleton.RootFolder = stRoot;
                SetStatic(typeof(DocumentationProvider), "s_stRepositoryLocation", null);
            }
        }

        /// <summary>
        /// Records each item it is asked about and always gives back the Answer set by the test.
        /// </summary>
        private sealed class OverwritePrompts : PELTELOR.ElreVia.ProjectArchive.IExtractProjectArchiveNotifyHandler
        {
            public PELTELOR.ElreVia.ProjectArchive.PromptOverwriteResult Answer;
            public readonly System.Collections.Generic.List<string> Items = new System.Collections.Generic.List<string>();

            public PELTELOR.ElreVia.ProjectArchive.PromptOverwriteResult PromptOverwrite(string stItem, string stDetails)
            {
                Items.Add(stItem);
                return Answer;
            }
        }

        [Fact]
        public void ProjectArchiveHoldsLibrariesAndProfileEntriesAndExtractingReinstallsThem()
        {
            IManagedLibrary util = _mgr.InstallLibrary(_repo, MakeLibrary("Util.library", "Util", "1.0.0.0", "ACME"), false);
            string xml = "<LibraryProfile><Resolution PlaceholderName=\"P7\" CompilerVersion=\"1.0.0.0\">Util, 1.0.0.0 (ACME)</Resolution></LibraryProfile>";
            using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)))
                _mgr.LibraryProfileMgr.Import(stream, (a, b) => true);
            string stSettings = Path.Combine(_folder, "device.settings");
            // Device settings name P7 as a placeholder resolving to Util, so the profile entry for
            // P7 belongs in the archive.
            File.WriteAllText(stSettings, "library-management\\placeholder-libraries\\P7=Util, 1.0.0.0 (ACME)\n");
            // The path is set on a static property, so it is reset in finally for later tests.
            PELTELOR.ElreVia.Core.TargetSettings.StandInTargetSettings.TargetSettingsFile = stSettings;
            try
            {
                IProject project = Projects.OpenOrCreate(Path.Combine(_folder, "app.project"));
                Projects.Add(project.Handle, "Device", "", "Dev");
                // The installed library is opened as a library project in the engine alongside the
                // application project.
                Engine.Instance.Projects.OpenProject(_mgr.GetFilePath(util), new[] { ProjectAttributes.Library });
                // Only the archive categories from the library manager's assembly are taken, so
                // categories of other components do not add items.
                var categories = PELTELOR.ElreVia.Core.ComponentModel.ComponentModel.Singleton.ResolveAll(typeof(PELTELOR.ElreVia.ProjectArchive.IProjectArchiveCategory), false, true)
                    .OfType<PELTELOR.ElreVia.ProjectArchive.IProjectArchiveCategory>().Where(c => c.GetType().Assembly == typeof(LibManObject).Assembly).ToArray();
                // Each archive item is saved into its own byte array, paired with its category and
                // id, for extracting later.
                var archive = categories.SelectMany(c => c.GetArchiveItemIds(project.Handle).Select(id =>
                {
                    var stream = new MemoryStream();
                    c.SaveArchiveItem(project.Handle, id, stream);
                    return Tuple.Create(c, id, stream.ToArray());
                })).ToArray();
                // The library item id is the display name, three spaces and the file name; sorting
                // by length only makes the order fixed for comparison.
                Assert.Equal(new[] { "Util, 1.0.0.0 (ACME)   Util.library", "P7" }, archive.Select(a => a.Item2).OrderByDescending(id => id.Length));
                CloseAll();

                var prompts = new OverwritePrompts { Answer = PELTELOR.ElreVia.ProjectArchive.PromptOverwriteResult.StopOverwrite };
                // The call to ExtractArchiveItem comes before "&& ok", so every item is still
                // extracted after one has failed, and the result is true only if all succeeded.
                Func<bool> extract = () => archive.Aggregate(true, (ok, a) => a.Item1.ExtractArchiveItem("app.project", a.Item2, new MemoryStream(a.Item3), prompts) && ok);
                // Uninstalling and changing the profile entry to version 2 make the state differ
                // from the archive for both items.
                _mgr.UninstallLibrary(_repo, util);
                using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml.Replace("1.0.0.0 (ACME)", "2.0.0.0 (ACME)"))))
                    _mgr.LibraryProfileMgr.Import(stream, (a, b) => true);
                // The library is missing, so it is reinstalled without a prompt; P7 differs and
                // prompts, and StopOverwrite keeps version 2 in the profile.
                Assert.True(extract());
                Assert.NotNull(_mgr.FindLibrary("Util, 1.0.0.0 (ACME)", out _));
                Assert.Equal(new[] { "P7" }, prompts.Items);
                Assert.Equal("Util, 2.0.0.0 (ACME)", _mgr.LibraryProfileMgr.Resolve("P7").Resolution);

                // same library bytes: no prompt for it; the profile entry is overwritten when the prompt says so
                prompts.Items.Clear();
                prompts.Answer = PELTELOR.ElreVia.ProjectArchive.PromptOverwriteResult.ContinueOverwrite;
                // The library is now installed with the same bytes, so only P7 prompts;
                // ContinueOverwrite writes the archived version 1 back.
                Assert.True(extract());
                Assert.Equal(new[] { "P7" }, prompts.Items);
                Assert.Equal("Util, 1.0.0.0 (ACME)", _mgr.LibraryProfileMgr.Resolve("P7").Resolution);

                // other library bytes: the prompt decides, abort ends extracting
                _mgr.InstallLibrary(_repo, MakeLibrary("Util.library", "Util", "1.0.0.0", "ACME", "Base, 2.0.0.0 (ACME)"), true);
                prompts.Items.Clear();
                prompts.Answer = PELTELOR.ElreVia.ProjectArchive.PromptOverwriteResult.Abort;
                // Abort makes extraction fail, the library item is the only one prompted, and the
                // installed build with the Base dependency is kept.
                Assert.False(extract());
                Assert.Equal(new[] { "Util, 1.0.0.0 (ACME)" }, prompts.Items);
                Assert.Equal(new[] { "Base, 2.0.0.0 (ACME)" }, _mgr.FindLibrary("Util, 1.0.0.0 (ACME)", out _).Dependencies);
                // Each category is told which of its own ids were handled; afterwards no compound
                // operation remains open on the repository.
                foreach (var category in categories)
                    category.FinishArchiveItems("app.project", archive.Where(a => a.Item1 == category).Select(a => a.Item2).ToArray());
                Assert.False(((IManagedLibraryManager8)_mgr).IsInCompoundOperation(_repo));
            }
            finally
            {
                PELTELOR.ElreVia.Core.TargetSettings.StandInTargetSettings.TargetSettingsFile = null;
            }
        }

        [Fact]
        public void DevicePlaceholdersAreReadFromTheDeviceOfTheLibraryManager()
        {
            string stSettings = Path.Combine(_folder, "device.settings");
            // P7 resolves to an installable library, P8 to one that is not installed.
            File.WriteAllText(stSettings, "library-management\\placeholder-libraries\\P7=Util, 1.0.0.0 (ACME)\nlibrary-management\\placeholder-libraries\\P8=Missing, 1.0.0.0 (ACME)\n");
            PELTELOR.ElreVia.Core.TargetSettings.StandInTargetSettings.TargetSettingsFile = stSettings;
            try
            {
                _mgr.InstallLibrary(_repo, MakeLibrary("Util.library", "Util", "1.0.0.0", "ACME", "Base, 2.0.0.0 (ACME)"), false);
                IProject project = Projects.OpenOrCreate(Path.Combine(_folder, "app.project"));
                Guid pool = Projects.Add(project.Handle, "Library Manager", "", "Library Manager");
                Projects.Add(project.Handle, "Device", "", "Dev");
                Projects.Add(project.Handle, "PlcLogic", "Dev", "Plc");
                Projects.Add(project.Handle, "ApplicationObject", "Dev.Plc", "App");
                Guid libMan = Projects.Add(project.Handle, "Library Manager", "Dev.Plc.App", "Library Manager");
                var loader = new LibraryLoader();
                // The name matches without regard to case; with Guid.Empty the check succeeds for
                // the application's manager.
                Assert.True(loader.IsDevicePlaceholder(project.Handle, libMan, "p7", Guid.Empty));
                // A non-empty Guid in the last argument makes the same placeholder not count as a
                // device placeholder.
                Assert.False(loader.IsDevicePlaceholder(project.Handle, libMan, "P7", Guid.NewGuid()));
                Assert.False(loader.IsDevicePlaceholder(project.Handle, libMan, "Other", Guid.Empty));
                // The pool manager at the project root has no device above it, so the device's
                // placeholders do not apply to it.
                Assert.False(loader.IsDevicePlaceholder(project.Handle, pool, "P7", Guid.Empty));

                var lmo = (LibManObject)Projects.ObjectManager.GetObjectToRead(project.Handle, libMan).Object;
                // Both device placeholders are listed whether their library is installed or not.
                Assert.Equal(new[] { "P7", "P8" }, lmo.GetAllDeviceResolvedItems(null).Cast<IPlaceholderLibManItem>().Select(i => i.PlaceholderName).OrderBy(n => n));
                // the device's P7 resolves to Util, which needs the missing Base
                Assert.Equal(new[] { "Base 2.0.0.0" }, lmo.GetUnavailableLibraries().Select(i => i.Title + " " + i.Version));
                // The root pool manager gets no device-resolved items at all.
                Assert.Empty(((LibManObject)Projects.ObjectManager.GetObjectToRead(project.Handle, pool).Object).GetAllDeviceResolvedItems(null));
            }
            finally
            {
                PELTELOR.ElreVia.Core.TargetSettings.StandInTargetSettings.TargetSettingsFile = null;
            }
        }

        [Fact]
        public void RepositoryLocationsAreReadAgainAtStart()
        {
            // The second repository is inserted after the test repository and then moved to the
            // front.
            IManagedLibraryRepository second = _mgr.InsertRepository(1, Path.Combine(_folder, "second"), "Second");
            _mgr.MoveRepository(second, 0);
            // The virtual repository has no root folder, which is why it is filtered out below.
            _mgr.InsertVirtualRepository(0, "Virtual");
            try
            {
                // The expected list is name=folder for each repository with a folder, in the
                // manager's current order.
                string[] expected = _mgr.GetAllRepositories().Where(r => r.RootFolder != null).Select(r => r.Name + "=" + r.RootFolder).ToArray();
                Assert.Equal("Second", expected[0].Split('=')[0]);
                // A fresh manager reads the list from storage, so equality proves that insert and
                // move were saved in order.
                Assert.Equal(expected, new UnderlyingManagedLibraryManager().GetAllRepositories().Select(r => r.Name + "=" + r.RootFolder));
            }
            finally
            {
                // After removing the second one, index 0 holds the virtual repository, which the
                // second call removes; _repo stays for Dispose.
                _mgr.RemoveRepository(second, false);
                _mgr.RemoveRepository(_mgr.GetRepository(0), false);
            }
        }

        [Fact]
        public void MissingLibrariesAreDownloadedFromTheConfiguredFolderAndInstalled()
        {
            string stStore = Path.Combine(_folder, "store");
            // The store uses the same company, title and version layout as a repository.
            string stVersionFolder = Path.Combine(stStore, "ACME", "Util", "1.0.0.0");
            Directory.CreateDirectory(stVersionFolder);
            File.Copy(MakeLibrary("Util.library", "Util", "1.0.0.0", "ACME"), Path.Combine(stVersionFolder, "Util.library"));
            // The version folder's index lists its files, only one of which is a library.
            File.WriteAllText(Path.Combine(stVersionFolder, "index"), "readme.txt\nUtil.library\n");
            File.WriteAllText(Path.Combine(stStore, "ACME", "Util", "index"), "0.9.0.0\n1.0.0.0\nnotes\n");
            IProject project = Projects.OpenOrCreate(Path.Combine(_folder, "app.project"));
            Guid libMan = Projects.Add(project.Handle, "Library Manager", "", "Library Manager");
            // Neither library is installed, so both end up unavailable; Util is referenced with
            // any version.
            new LibraryLoader().LoadLibrary("Util, * (ACME)", project.Handle, Guid.Empty, false);
            new LibraryLoader().LoadLibrary("Missing, 1.0.0.0 (ACME)", project.Handle, Guid.Empty, false);
            var lmo = (LibManObject)Projects.ObjectManager.GetObjectToRead(project.Handle, libMan).Object;

            // The download address is a file Uri of the store folder.
            Environment.SetEnvironmentVariable("ELREVIA_LIBRARY_DOWNLOAD_URL", new Uri(stStore).AbsoluteUri);
            try
            {
                var items = lmo.GetUnavailableLibraries().OrderByDescending(i => i.Title).ToArray();
                // Sorting by title descending puts Util before Missing, so items[0] is Util and
                // items[1] is Missing.
                Assert.Equal(new[] { "Util *", "Missing 1.0.0.0" }, items.Select(i => i.Title + " " + i.Version));
                // on a thread of its own without a synchronization context: the web client's events come on the thread pool
                var download = new System.Threading.Thread(() => new PELTELOR.ElreVia.LibManEditor.LibraryDownloadManager().Download(items, Engine.Instance.StartLengthyOperation()));
                download.Start();
                // The download gets up to 60 seconds; Join returns false on timeout and the test
                // fails.
                Assert.True(download.Join(60000));
                Assert.Equal(PELTELOR.ElreVia.LibManEditor.ELibraryDownloadState.Installed, items[0].DownloadState);
                Assert.Equal(PELTELOR.ElreVia.LibManEditor.ELibraryDownloadState.DownloadingFailed, items[1].DownloadState);
                Assert.Same(items[0].Library, _mgr.GetLibrary(_repo, "Util, 1.0.0.0 (ACME)"));
                // Only Missing, which the store does not have, stays unavailable.
                Assert.Equal(new[] { "Missing, 1.0.0.0 (ACME)" }, lmo.GetUnavailableLibraries().Select(i => i.Title + ", " + i.Version + " (" + i.Company + ")"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ELREVIA_LIBRARY_DOWNLOAD_URL", null);
            }
        }

        [Fact]
        public void ContainerAndNamespaceChecksReportTheirIssues()
        {
            IProject project = Engine.Instance.Projects.CreateProject(Path.Combine(_folder, "Cont.library"), true);
            var info = new ProjectInformationObject();
            // The library is marked as a container library and has no title, version or company
            // set.
            info.SetValue("IsContainerLibrary", true);
            Projects.ObjectManager.AddObject(project.Handle, Guid.Empty, ProjectInformationObject.ObjectGuid, info, "Project Information", -1);
            Projects.Add(project.Handle, "FolderObject", "", "Pool");
            Guid pou = Projects.Add(project.Handle, "POU", "Pool", "FB_A");
            Guid libMan = Projects.Add(project.Handle, "Library Manager", "", "Library Manager");
            new LibraryLoader().LoadLibrary("Util, 1.0.0.0 (ACME)", project.Handle, Guid.Empty, false);
            var cas = (PELTELOR.ElreVia.Core.LanguageModel.ILMCompiledApplicationSet)((PELTELOR.ElreVia.Core.LanguageModel.ILanguageModelManager)PELTELOR.ElreVia.Core.ComponentModel.ComponentModel.Singleton
                .Resolve(typeof(PELTELOR.ElreVia.Core.LanguageModel.ILanguageModelManager), true, false)).GetCompileContext(Guid.Empty);

            // With true, each issue is reported; the first is the POU in a plain folder, the
            // second is the loaded library that does not publish its symbols, located at the
            // library manager object.
            IContainerLibIssue[] issues = _mgr.CheckContainerLibrary(true, cas).ToArray();
            Assert.Equal(pou, Assert.IsAssignableFrom<INotAllowedSignatureInContainerLibIssue>(issues[0]).Signature.ObjectGuid);
            var missing = Assert.IsAssignableFrom<IMissingPublishSymbolsInContainerIssue>(issues[1]);
            Assert.Contains("Util, 1.0.0.0 (ACME)", missing.Library);
            Assert.Equal(libMan, missing.Position.ObjectGuid);
            Assert.All(issues, i => Assert.Equal(PELTELOR.ElreVia.Core.Messages.Severity.Error, i.Severity));
            // With false the check returns null instead of an empty list.
            Assert.Null(_mgr.CheckContainerLibrary(false, cas));

            // The namespace check ignores case, so "UTIL" conflicts with Util's namespace.
            INamespaceConflictIssue conflict = Assert.Single(_mgr.CheckConflictingNamespace("UTIL"));
            Assert.Equal("Util, 1.0.0.0 (ACME)", conflict.Library);
            Assert.Null(_mgr.CheckConflictingNamespace("Other"));

            // the build reports both checks (a POU named like the library's namespace)
            Projects.Add(project.Handle, "POU", "Pool", "UTIL");
            string[] texts = StandInBuildCommand.Build(project.Handle, null).Select(m => m.Text).ToArray();
            Assert.Contains("FB_A is declared outside of a namespace in a container library.", texts);
            Assert.Contains("The library Util, 1.0.0.0 (ACME) of the container library does not publish its symbols.", texts);
            Assert.Contains("The name UTIL is also the namespace of the library Util, 1.0.0.0 (ACME).", texts);
        }

        [Fact]
        public void FileMenuCommandsSaveTheCompiledLibraryAndTheArchiveWithItsLibrariesThatExtractsAgain()
        {
            string stCompiled = Path.Combine(_folder, "Comp.compiled-library");
            // The command line builds Comp.library with project information set field by field and
            // one POU, then runs the file command that saves it compiled to the path after "--".
            Assert.Equal(0, Program.Run(new[] { "--project", Path.Combine(_folder, "Comp.library"), "--add", "ProjectInformationObject", "", "Project Information",
                "--set", "Project Information", "Title=Comp", "--set", "Project Information", "Version=1.2.0.0", "--set", "Project Information", "Company=ACME", "--add", "FolderObject", "", "F", "--add", "POU", "F", "FB_Comp", "--run", "file", "savecompiledlibrary", "--", stCompiled }));
            IManagedLibrary comp = _mgr.InstallLibrary(_repo, stCompiled, false);
            Assert.Equal("Comp, 1.2.0.0 (ACME)", comp.DisplayName);
            CloseAll();

            // a legacy library object references the installed library: the build loads it (or says it cannot)
            string stArchive = Path.Combine(_folder, "app.projectarchive");
            // Two legacy library objects are added: one referencing the installed compiled
            // library, one referencing a file that does not exist.
            Assert.Equal(0, Program.Run(new[] { "--project", Path.Combine(_folder, "app.project"), "--add", "LibraryObject", "", "Legacy",
                "--set", "Legacy", "LibraryPath=" + _mgr.GetFilePath(comp), "--add", "LibraryObject", "", "Missing", "--set", "Missing", "LibraryPath=" + Path.Combine(_folder, "none.library"), "--run", "build" }));
            var storage = (IMessageStorage)PELTELOR.ElreVia.Core.ComponentModel.ComponentModel.Singleton.Resolve(typeof(IMessageStorage), true, false);
            IMessage[] messages = storage.GetMessages(BuildMessageCategory.Instance);
            // The build still exits 0 and reports one message, whose third space-separated word is
            // the missing path.
            Assert.Equal(Path.Combine(_folder, "none.library"), Assert.Single(messages).Text.Split(' ')[2]);
            // The referenced compiled library has been opened in the engine as a library project.
            Assert.True(Engine.Instance.Projects.GetProjectByPath(_mgr.GetFilePath(comp)).HasAttribute(ProjectAttributes.Library));
            Assert.Equal(0, Program.Run(new[] { "--run", "file", "saveprojectarchive", "--", stArchive }));
            using (var zip = System.IO.Compression.ZipFile.OpenRead(stArchive))
                Assert.Equal(new[] { "project/app.project", "items/0", "items.xml" }, zip.Entries.Select(e => e.FullName));
            CloseAll();

            _mgr.UninstallLibrary(_repo, comp);
            // Extracting into a new folder writes the project and reinstalls the uninstalled
            // library from the archive item.
            Assert.Equal(0, Program.Run(new[] { "--run", "file", "extractprojectarchive", "--", stArchive, Path.Combine(_folder, "extracted") }));
            Assert.True(File.Exists(Path.Combine(_folder, "extracted", "app.project")));
            Assert.NotNull(_mgr.FindLibrary("Comp, 1.2.0.0 (ACME)", out _));
            // Naming a category that does not exist makes the command fail with exit code 1.
            Assert.Equal(1, Program.Run(new[] { "--run", "file", "saveprojectarchive", "--", stArchive, "NoSuchCategory" }));
        }

        [Fact]
        public void LegacyLibraryObjectLoadsTheReferencedLibraryProject()
        {
            // The file name starts with a digit and has a double underscore; the expected
            // namespace below is "My_Lib".
            string stPath = MakeLibrary("9My__Lib.library", "Legacy", "1.0.0.0", "ACME");
            var list = new LibraryList();
            list.Add(new LibraryObject(stPath));
            list.Add(new LibraryObject(Path.Combine(_folder, "missing.library")));
            // The legacy object read from the clone has a handle of an open library project at the
            // file's full path.
            ILibraryObject legacy = ((LibraryList)list.Clone()).Libraries[0];

            IProject project = Engine.Instance.Projects.GetProjectByHandle(legacy.LibraryHandle);
            Assert.Equal(Path.GetFullPath(stPath), project.Path);
            Assert.True(project.HasAttribute(ProjectAttributes.Library));
            Assert.Equal("My_Lib", legacy.LibraryNamespace);
            // The object for a file that does not exist fails to load and keeps int.MinValue as
            // its handle.
            Assert.False(list.Library(1).LoadLibrary());
            Assert.Equal(int.MinValue, list.Library(1).LibraryHandle);
        }

        /// <summary>Requires Util for every POU while Active (the system instance keeps it after the test).</summary>
        private sealed class PouConsumer : IRequiredLibraryConsumer, PELTELOR.ElreVia.Core.ComponentModel.IMultipleInstancesProvider<IRequiredLibraryConsumer>
        {
            /// <summary>
            /// Volatile because RequiredLibraries may be read on another thread than the one that
            /// sets the flag.
            /// </summary>
            public static volatile bool Active;
            public string Consumer => "Test";
            public Type ManagedObjectType => typeof(PELTELOR.ElreVia.POUObject.IPOUObject);
            public System.Collections.Generic.IEnumerable<IRequiredLibrary> RequiredLibraries
                => Active ? new IRequiredLibrary[] { new RequiredInterfaceLibrary { DisplayName = "Util, 1.0.0.0 (ACME)" } } : new IRequiredLibrary[0];
            /// <summary>
            /// The provider hands out this same instance as its only consumer.
            /// </summary>
            public System.Collections.Generic.IEnumerable<IRequiredLibraryConsumer> Create() => new[] { this };
        }

        [Fact]
        public void RequiredLibrariesComeAndGoWithObjects_LibraryManagersMerge()
        {
            IProject project = Projects.OpenOrCreate(Path.Combine(_folder, "app.project"));
            Projects.Add(project.Handle, "Device", "", "Dev");
            Projects.Add(project.Handle, "PlcLogic", "Dev", "Plc");
            Projects.Add(project.Handle, "ApplicationObject", "Dev.Plc", "App");
            Guid libMan = Projects.Add(project.Handle, "Library Manager", "Dev.Plc.App", "Library Manager");
            Func<string[]> names = () => ((ILibManObject)Projects.ObjectManager.GetObjectToRead(project.Handle, libMan).Object).GetAllLibraries(false).Select(i => i.Name).ToArray();

            // The consumer provider in the shared dependency bag is swapped by reflection and
            // restored in finally.
            object bag = ((Lazy<DependencyBag>)typeof(APEnvironment).GetField("s_bag", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Value;
            var provider = typeof(DependencyBag).GetProperty("RequiredLibraryConsumersProvider");
            object consumers = provider.GetValue(bag);
            provider.SetValue(bag, new PouConsumer());
            PouConsumer.Active = true;
            try
            {
                // Registration happens when all system instances are available, so the swapped
                // provider is read here.
                new RequiredLibraryProviderSystemInstance().OnAllSystemInstancesAvailable();
                Guid pou1 = Projects.Add(project.Handle, "POU", "Dev.Plc.App", "P1");
                Assert.Equal(new[] { "Util, 1.0.0.0 (ACME)" }, names());
                Guid pou2 = Projects.Add(project.Handle, "POU", "Dev.Plc.App", "P2");
                Projects.ObjectManager.RemoveObject(project.Handle, pou1);
                // Util stays while the second POU still requires it.
                Assert.Equal(new[] { "Util, 1.0.0.0 (ACME)" }, names());
                Projects.ObjectManager.RemoveObject(project.Handle, pou2);
                // Once no POU requires it, the library is removed from the manager.
                Assert.Empty(names());
            }
            finally
            {
                PouConsumer.Active = false;
                provider.SetValue(bag, consumers);
            }

            var source = new LibManObject();
            source.Add(new ManagedLibManItem("Base, 2.0.0.0 (ACME)"));
            source.SetRedirectedPlaceholderResolution("P1", "Util, 1.0.0.0 (ACME)");
            var target = (IMergeableObject)Projects.ObjectManager.GetObjectToRead(project.Handle, libMan).Object;
            // A POU cannot be merged into a library manager, so no merger is created for it.
            Assert.Null(target.CreateMerger(new PELTELOR.ElreVia.POUObject.POU()));
            target.CreateMerger(source).Merge(source, project.Handle, libMan);
            // After the merge the target holds the source's libraries; the redirection is copied
            // and the item is a new instance, not the source's.
            Assert.Equal(new[] { "Base, 2.0.0.0 (ACME)" }, names());
            var merged = (LibManObject)Projects.ObjectManager.GetObjectToRead(project.Handle, libMan).Object;
            Assert.Equal("Util, 1.0.0.0 (ACME)", merged.GetRedirectedPlaceholderResolution("P1"));
            Assert.NotSame(source[0], merged[0]);
        }

        [Fact]
        public void SmallServices()
        {
            var checker = new LibraryPropertyCheckerService();
            Assert.Equal(new[] { ELibraryPropertyCheckResult.Regular }, checker.CheckTitle("Util").ToArray());
            // A company with a comma and a leading space yields both results, in this order.
            Assert.Equal(new[] { ELibraryPropertyCheckResult.Comma, ELibraryPropertyCheckResult.BeginEndSpaces }, checker.CheckCompany(" A, B").ToArray());

            var rebranding = new RebrandingHandler();
            // The check is not symmetric: swapping the two names gives false.
            Assert.True(rebranding.IsRebrandedCompany("Northwind Traders Inc", "ELREVIA"));
            Assert.False(rebranding.IsRebrandedCompany("ELREVIA", "Northwind Traders Inc"));

            // The test expects no internet connection to be found.
            Assert.False(InternetConnectivityChecker.IsInternetConnectionAvailable());
        }
    }
}
