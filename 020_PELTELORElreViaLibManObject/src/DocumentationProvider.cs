/*
 * Finds, builds and indexes generated documentation for managed libraries, and reports the
 * generator's warnings and errors against project objects. Lookups go from LibraryRootPath to a
 * version folder and then a culture folder, where Index reads manifest.json into static caches
 * keyed by project handle plus a node path built by GetNodePath. When nothing is cached,
 * GetLibraryDocumentation exports the library project as JSON and runs an external executable with
 * "make" to produce an archive. It then extracts that archive into the Default culture folder and
 * indexes it. The caches are static, so every instance shares them, and a forced rebuild clears
 * them for all libraries.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.DocExport;
using PELTELOR.ElreVia.IniFiles;
using PELTELOR.ElreVia.LibraryDocumentation;
using PELTELOR.ElreVia.Utilities;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Text;

namespace PELTELOR.ElreVia.LibManObject
{
    /// <summary>
    /// Serves documentation lookups and generation through both provider interfaces; all lookup
    /// state lives in static fields, so instances differ only in their DocumentationCreated
    /// subscribers.
    /// </summary>
    public class DocumentationProvider : ILibraryDocumentationProvider2, ILibraryDocumentationProvider
    {
        /// <summary>
        /// Name of the culture subfolder that generation always writes to and that lookups fall
        /// back to when the current culture has no manifest.
        /// </summary>
        public static readonly string DEFAULT_CULTURE = "Default";
        /// <summary>
        /// File read by Index, ShowResults and GetExtensions; it holds the inventory of document
        /// locations, the library version and the path mapping.
        /// </summary>
        public static readonly string MANIFEST_FILENAME = "manifest.json";
        /// <summary>
        /// Marker file whose presence identifies the base folder of the generated output when
        /// ShowResults turns reported file paths into relative ones.
        /// </summary>
        public static readonly string FRAME_FILENAME = "frame.json";
        /// <summary>
        /// Assigned only in the static constructor; ShowResults clears and refills messages of this
        /// category on each run.
        /// </summary>
        internal static readonly IMessageCategory s_libDocMessageCategory;

        /// <summary>
        /// Signature used to marshal progress updates to the primary thread through
        /// InvokeInPrimaryThread.
        /// </summary>
        private delegate void ProgressCallbackNextTaskDelegate(IProgressCallback callback, string stTask, int nItemsTotal, string stItemsUnit);
        /// <summary>
        /// Signature used to marshal ShowResults to the primary thread when the noUI switch is
        /// absent.
        /// </summary>
        private delegate void ShowLibDocResultsDelegate(string stResult, int nProjectHandle, string stLibDocPath, bool bNoUI);

        private static byte[] s_buffer = new byte[4096];

        /// <summary>
        /// Cache of resolved documentation URIs keyed by GetObjectKey (display name + object GUID +
        /// culture), checked first by TryGetLibraryDocumentation.
        /// </summary>
        private static Dictionary<string, Uri> s_ShownUris = new Dictionary<string, Uri>();
        /// <summary>
        /// Maps project handle text concatenated with a manifest label key (for example
        /// "12.fld-funcs.add") to a full file path under the culture folder; filled only by Index.
        /// </summary>
        private static Dictionary<string, string> s_CollectedUris = new Dictionary<string, string>();
        /// <summary>
        /// Project handles whose documentation was generated successfully in this process;
        /// TryGetLibraryDocumentation uses it to skip re-indexing.
        /// </summary>
        private static LList<int> s_docCreated = new LList<int>();
        /// <summary>
        /// Library version read from each manifest, keyed by display name; it also marks a manifest
        /// as found.
        /// </summary>
        private static Dictionary<string, Version> s_LibVersions = new Dictionary<string, Version>();

        /// <summary>
        /// Lazily resolved repository root; once set, RepositoryLocation never reads the settings
        /// again.
        /// </summary>
        private static string s_stRepositoryLocation = null;

        /// <summary>
        /// Opens the archive file and delegates to the stream overload; the file is closed in
        /// finally even when extraction throws.
        /// </summary>
        internal static void Unzip(string sourceFile, string targetDir)
        {
            AuthFileStream input = null;
            try
            {
                input = AuthFile.Open(sourceFile, FileMode.Open);
                Unzip(input, targetDir);
            }
            finally
            {
                if (input != null)
                    input.Close();
            }
        }

        /// <summary>
        /// Wipes targetDir completely before extracting, so anything previously there, including an
        /// older manifest, is gone afterwards. The stream is closed here as well, so the caller
        /// cannot reuse it.
        /// </summary>
        internal static void Unzip(Stream stream, string targetDir)
        {
            if (stream == null)
                throw new ArgumentNullException("AuthFileStream");
            if (targetDir == null)
                throw new ArgumentNullException(nameof(targetDir));
            try
            {
                AbstractFileBasedManagedLibraryRepository.DeleteDirectory(targetDir);
                Extract(stream, targetDir);
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
        }

        /// <summary>
        /// Writes every archive entry under targetDir, creating directories as needed and copying
        /// each entry's last-write time onto the created file or directory.
        /// </summary>
        private static void Extract(Stream stream, string targetDir)
        {
            // One large buffer per call, reused for every entry's copy loop.
            byte[] buffer = new byte[1024768];
            ZipArchive zipArchive = new ZipArchive(stream);
            foreach (ZipArchiveEntry entry in zipArchive.Entries)
            {
                if (!string.IsNullOrEmpty(entry.FullName))
                {
                    string newName = string.Empty;
                    // An entry whose full name is exactly CodeMDecrypt.html (case-insensitive) is
                    // written under a random name first and moved to that name at the end of the
                    // entry's processing.
                    bool changedName = ChangeCorruptedName(entry.FullName, out newName);
                    // Archive separators are normalized to backslashes, and leading ones are
                    // stripped so that Path.Combine does not treat the entry as a rooted path and
                    // discard targetDir.
                    newName = newName.Replace('/', '\\');
                    newName = newName.TrimStart(new char[]
                    {
                        '\\'
                    });
                    newName = Path.Combine(targetDir, newName);
                    // Entries whose resolved full path does not start with the full target path,
                    // such as names containing "..", are skipped silently.
                    if (Path.GetFullPath(newName).StartsWith(Path.GetFullPath(targetDir)))
                    {
                        // A directory entry is recognized by an empty Name and a full name ending
                        // in a slash; it produces a directory and no file.
                        if (string.IsNullOrEmpty(entry.Name) && (entry.FullName.EndsWith("\\") || entry.FullName.EndsWith("/")))
                        {
                            Directory.CreateDirectory(newName);
                            // Timestamp updates are retried because the directory may still be
                            // briefly locked right after creation; a persistent failure ends the
                            // whole extraction.
                            ExecuteHaveMercy(() =>
                            {
                                Directory.SetCreationTime(newName, entry.LastWriteTime.DateTime);
                                Directory.SetLastWriteTime(newName, entry.LastWriteTime.DateTime);
                                Directory.SetLastAccessTime(newName, entry.LastWriteTime.DateTime);
                            });
                        }
                        else
                        {
                            // Parent folders are created first because archives need not contain
                            // explicit directory entries.
                            Directory.CreateDirectory(Path.GetDirectoryName(newName));
                            using (Stream target = AuthFile.Create(newName))
                            {
                                using (Stream source = entry.Open())
                                {
                                    int count;
                                    // Copies in buffer-sized chunks until Read returns 0; both
                                    // streams are disposed before the timestamps are set.
                                    while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
                                    {
                                        target.Write(buffer, 0, count);
                                    }
                                }
                            }
                            // Same retry wrapper as for directories, because the freshly closed
                            // file may still be held briefly.
                            ExecuteHaveMercy(() =>
                            {
                                AuthFile.SetCreationTime(newName, entry.LastWriteTime.DateTime);
                                AuthFile.SetLastWriteTime(newName, entry.LastWriteTime.DateTime);
                                AuthFile.SetLastAccessTime(newName, entry.LastWriteTime.DateTime);
                            });
                            // Only when the name was swapped; the move target is always targetDir
                            // itself, which matches because the swapped entry's full name has no
                            // folder part.
                            RestoreOldName(changedName, newName, Path.Combine(targetDir, "CodeMDecrypt.html"));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true and a random file name for the single special entry name, otherwise passes
        /// the name through unchanged with false.
        /// </summary>
        private static bool ChangeCorruptedName(string realName, out string newName)
        {
            if (string.Equals(realName, "CodeMDecrypt.html", StringComparison.InvariantCultureIgnoreCase))
            {
                newName = Path.GetRandomFileName();
                return true;
            }
            newName = realName;
            return false;
        }

        /// <summary>
        /// Moves the file from its temporary random name to its real path; it does nothing when no
        /// swap took place.
        /// </summary>
        private static void RestoreOldName(bool nameChanged, string newPath, string realPath)
        {
            if (nameChanged)
                AuthFile.Move(newPath, realPath);
        }

        /// <summary>
        /// Runs the action up to 10 times with 200 ms pauses. The tenth failure is rethrown, so a
        /// failing action waits at most about 1.8 seconds in total before the exception escapes.
        /// </summary>
        private static void ExecuteHaveMercy(Action action)
        {
            for (int tryCount = 0; tryCount < 10; tryCount++)
            {
                try
                {
                    action();
                    break;
                }
                catch
                {
                    if (tryCount == 9)
                        throw;
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// Raised by GetLibraryDocumentation_Generate after a generation attempt that did not
        /// throw, carrying either CreationFinished or CreationFailed.
        /// </summary>
        public event EventHandler<LibraryDocumentationEventArgs> DocumentationCreated;

        /// <summary>
        /// Invokes the handlers synchronously on the calling thread; nothing is raised when no
        /// handler is attached.
        /// </summary>
        internal virtual void OnDocumentationCreated(LibraryDocumentationEventArgs e)
        {
            if (DocumentationCreated != null)
                DocumentationCreated(this, e);
        }

        /// <summary>
        /// Plain concatenation with no separator; the key includes the culture, so the same object
        /// has distinct cache entries per culture.
        /// </summary>
        private string GetObjectKey(string stDisplayName, Guid objectGuid, string stCulturePath)
        {
            return stDisplayName + objectGuid.ToString() + stCulturePath;
        }

        /// <summary>
        /// Resolves a URI from caches or existing manifests without generating anything.
        /// bManifestFound reports whether any documentation for the library is known, even when
        /// this object has no page.
        /// </summary>
        private Uri TryGetLibraryDocumentation(string stDisplayName, Guid objectGuid, bool bSpecificVersion, out bool bManifestFound, out Version versionNewestAvailable)
        {
            string stLibDocRootPath = string.Empty;
            int nProjectHandle;
            string stCompany;
            string stTitle;
            Version verVersion;
            Uri uri = null;
            bManifestFound = false;
            versionNewestAvailable = null;
            string stCulturePath = Common.CulturePath;
            string stObjectKey = GetObjectKey(stDisplayName, objectGuid, stCulturePath);
            // A cached URI returns early, still reporting the recorded library version.
            if (s_ShownUris.TryGetValue(stObjectKey, out uri))
            {
                bManifestFound = true;
                s_LibVersions.TryGetValue(stDisplayName, out versionNewestAvailable);
                return uri;
            }
            // An empty root means the library is not installed; then only the version cache can
            // set bManifestFound.
            stLibDocRootPath = LibraryRootPath(stDisplayName, out nProjectHandle, out stTitle, out stCompany, out verVersion);
            if (!string.IsNullOrEmpty(stLibDocRootPath))
            {
                Version version = null;
                if (Directory.Exists(stLibDocRootPath))
                {
                    if (bSpecificVersion)
                        version = GetSpecificVersion(stLibDocRootPath, verVersion);
                    else
                        version = GetNewestVersion(stLibDocRootPath);
                    // When no version folder exists, the path stays at the title level and
                    // indexing below is skipped.
                    if (version != null)
                        stLibDocRootPath = Path.Combine(stLibDocRootPath, version.ToString());
                }
                // A library generated in this process was already indexed by
                // GetLibraryDocumentation_Generate, so its URIs are already in s_CollectedUris.
                if (s_docCreated.Contains(nProjectHandle))
                {
                    bManifestFound = true;
                }
                else if (version != null && !Index(stLibDocRootPath, stCulturePath, stDisplayName, nProjectHandle))
                {
                    Index(stLibDocRootPath, DEFAULT_CULTURE, stDisplayName, nProjectHandle);
                }
                // The key format "handle + node path" must match what Index stored from the
                // manifest labels.
                string stPath = GetNodePath(nProjectHandle, objectGuid);
                string stUri;
                if (s_CollectedUris.TryGetValue(nProjectHandle.ToString() + stPath, out stUri))
                {
                    uri = new Uri(stUri);
                    // Caches under the current culture key for the next call.
                    s_ShownUris[stObjectKey] = uri;
                    bManifestFound = true;
                }
            }
            // Any version recorded for this library counts as a found manifest, even if the URI is
            // null.
            if (s_LibVersions.TryGetValue(stDisplayName, out versionNewestAvailable))
                bManifestFound = true;
            return uri;
        }

        /// <summary>
        /// Public lookup that generates documentation when nothing is found or bForceCreate is set.
        /// It throws ManagedLibraryNotInstalledException when the library cannot be found, because
        /// verVersion stays null then.
        /// </summary>
        public Uri GetLibraryDocumentation(string stDisplayName, Guid objectGuid, bool bForceCreate, IProgressCallback progressCallback)
        {
            string stLibDocRootPath = string.Empty;
            int nProjectHandle;
            string stCompany;
            string stTitle;
            Version verVersion;
            stLibDocRootPath = LibraryRootPath(stDisplayName, out nProjectHandle, out stTitle, out stCompany, out verVersion);
            if (verVersion == null)
                throw new ManagedLibraryNotInstalledException(stDisplayName);

            bool bManifestFound;
            Version versionNewestAvailable;
            // Uses the newest-version lookup, while generation below always targets the installed
            // version's folder.
            Uri uri = TryGetLibraryDocumentation(stDisplayName, objectGuid, out bManifestFound, out versionNewestAvailable);
            if (uri == null || bForceCreate)
            {
                // Generation and indexing here always use the installed version, never
                // GetNewestVersion.
                stLibDocRootPath = Path.Combine(stLibDocRootPath, verVersion.ToString());

                if (bForceCreate)
                {
                    // delete manifest file, because otherwise it will be seen as existing documentation
                    // especially when created missing files are created 
                    string stManifestFilePath = Path.Combine(stLibDocRootPath, DEFAULT_CULTURE, MANIFEST_FILENAME);
                    // Deleting it makes the Index call below fail, which forces regeneration.
                    if (AuthFile.Exists(stManifestFilePath))
                        AuthFile.Delete(stManifestFilePath);

                    // remove all cached uris and created docs, because otherwise we hit the cache and don't read them from the manifest file after generation
                    s_ShownUris.Clear();
                    s_docCreated.Clear();
                    s_CollectedUris.Clear();
                }
                // create default culture even though Common.CulturePath is used in indexing for better fallback if getting the needed culture documentation fails
                if (!Index(stLibDocRootPath, DEFAULT_CULTURE, stDisplayName, nProjectHandle))
                {
                    DocCreationArguments dca = new DocCreationArguments(stLibDocRootPath, stDisplayName, stCompany, stTitle, verVersion, nProjectHandle, progressCallback, DocumentationCreationStatus.CreationStarted);
                    // Runs synchronously on the calling thread; failures propagate as exceptions.
                    GetLibraryDocumentation_Generate(dca);
                }

                // Caches under the Default culture key, unlike TryGetLibraryDocumentation, which
                // keys by the current culture.
                string stObjectKey = GetObjectKey(stDisplayName, objectGuid, DEFAULT_CULTURE);
                string stPath = GetNodePath(nProjectHandle, objectGuid);
                string stUri;
                // Still null when generation failed or the manifest has no label for this object's
                // node path.
                if (s_CollectedUris.TryGetValue(nProjectHandle.ToString() + stPath, out stUri))
                {
                    uri = new Uri(stUri);
                    s_ShownUris[stObjectKey] = uri;
                }
            }
            return uri;
        }

        /// <summary>
        /// Runs CreateDocumentation and maps its result to a status. On success it records the
        /// handle and indexes the Default manifest before raising DocumentationCreated. On an
        /// exception it reports a failure step to the progress callback and rethrows without
        /// raising the event.
        /// </summary>
        private void GetLibraryDocumentation_Generate(DocCreationArguments dca)
        {
            try
            {
                if (CreateDocumentation(dca))
                    dca.Status = DocumentationCreationStatus.CreationFinished;
                else
                    dca.Status = DocumentationCreationStatus.CreationFailed;
                if (dca.Status == DocumentationCreationStatus.CreationFinished)
                {
                    // Added before indexing so later TryGetLibraryDocumentation calls skip
                    // re-indexing this project.
                    s_docCreated.Add(dca.ProjectHandle);
                    Index(dca.LibraryRootPath, DEFAULT_CULTURE, dca.DisplayName, dca.ProjectHandle);
                }
                LibraryDocumentationEventArgs args = new LibraryDocumentationEventArgs(dca.Status, "Documentation result");
                OnDocumentationCreated(args);
            }
            catch
            {
                if (dca.ProgressCallback != null)
                    dca.ProgressCallback.NextTask(Strings.ProgressDocFailed, -1, string.Empty);
                throw;
            }
        }

        /// <summary>
        /// Loads root\culture\manifest.json into the static caches and returns true only when the
        /// file exists and deserializes. Parse errors are swallowed and return false, which callers
        /// treat as "try another culture" or "generate".
        /// </summary>
        private bool Index(string stLibraryRootPath, string stCulture, string stDisplayName, int nProjectHandle)
        {
            string stCulturePath = Path.Combine(stLibraryRootPath, stCulture);
            string stManifestPath = Path.Combine(stCulturePath, MANIFEST_FILENAME);
            if (AuthFile.Exists(stManifestPath))
            {
                LibDocManifest manifest = null;
                string json = AuthFile.ReadAllText(stManifestPath, Encoding.UTF8);
                try
                {
                    manifest = JsonConvert.DeserializeObject<LibDocManifest>(json);
                }
                catch
                {
                }
                if (manifest != null)
                {
                    // store version
                    string stVersion;
                    Version version;
                    if (manifest.Library.TryGetValue("version", out stVersion) && Version.TryParse(stVersion, out version))
                        s_LibVersions[stDisplayName] = version;
                    // store specific doc paths
                    foreach (var item in manifest.Inventory.Label)
                    {
                        string stUri;
                        if (item.Value.TryGetValue("location", out stUri))
                        {
                            // Manifest locations use forward slashes; they become backslashes and
                            // are made absolute under the culture folder, for example
                            // "pages/a.html" becomes "<culture>\pages\a.html".
                            stUri = stUri.Replace("/", @"\");
                            string stFullPath = Path.Combine(stCulturePath, stUri);
                            s_CollectedUris[nProjectHandle.ToString() + item.Key] = stFullPath;
                        }
                    }
                    // Returns true even when the inventory has no entries with a location.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns RepositoryLocation\Company\Title without a version, or an empty string when the
        /// library is not found. nProjectHandle stays -1 when the library's project is not
        /// currently open.
        /// </summary>
        public string LibraryRootPath(string stDisplayName, out int nProjectHandle, out string stLibTitle, out string stLibCompany, out Version verLibVersion)
        {
            string stLibraryRootPath = string.Empty;
            stLibCompany = string.Empty;
            stLibTitle = string.Empty;
            verLibVersion = null;
            nProjectHandle = -1;
            IManagedLibraryRepository repository;
            IManagedLibrary managedLibrary = APEnvironment.ManagedLibraryMgr.FindLibrary(stDisplayName, out repository);
            if (managedLibrary != null)
            {
                string path = APEnvironment.ManagedLibraryMgr.GetFilePath(managedLibrary);
                IProject project = APEnvironment.Engine.Projects.GetProjectByPath(path);

                stLibCompany = managedLibrary.Company;
                stLibTitle = managedLibrary.Title;
                verLibVersion = managedLibrary.Version;
                if (project != null)
                    nProjectHandle = project.Handle;
                // Passing no version leaves the version folder to be chosen by the caller.
                string stLibFolder = GetLibFolder(stLibCompany, stLibTitle, null);
                if (!string.IsNullOrEmpty(stLibFolder))
                    stLibraryRootPath = Path.Combine(RepositoryLocation, stLibFolder);
            }
            return stLibraryRootPath;
        }
        /// <summary>
        /// Builds the key used against s_CollectedUris; an empty GUID means the library's index
        /// page.
        /// </summary>
        private string GetNodePath(int nProjectHandle, Guid objectGuid)
        {
            if (objectGuid == Guid.Empty)
                return "index";

            var project = APEnvironment.ObjectMgr.GetProjectStructure(nProjectHandle);
            IPSNode node = project.FindNode(objectGuid, true);

            // When FindNode returns null the path is empty, so the lookup key is just the handle.
            return GetPSNodePath(node);
        }

        /// <summary>
        /// Produces one lowercase segment with a leading dot, a "fld-" prefix for folders and
        /// colons turned into dots, for example folder "Funcs" becomes ".fld-funcs" and "A:B"
        /// becomes ".a.b".
        /// </summary>
        private string GetNodeName(IPSNode psNode)
        {
            string name = psNode.GetName(false).ToLowerInvariant();
            if (psNode.IsFolder)
                name = "fld-" + name;
            return ($".{name}").Replace(":", ".");
        }

        /// <summary>
        /// Builds segments from the outermost ancestor down to the node. A POU "Add" in folder
        /// "Funcs" at the root gives ".fld-funcs.add"; a null node gives an empty string.
        /// </summary>
        private string GetPSNodePath(IPSNode psNode)
        {
            string path = string.Empty;
            if (psNode != null)
            {
                IPSNode parent;
                // A folder starts the walk at itself, so it contributes its own "fld-" segment;
                // any other node adds its segment last and starts from its parent.
                if (psNode.IsFolder)
                {
                    parent = psNode;
                }
                else
                {
                    parent = psNode.ParentNode;
                    path = GetNodeName(psNode);
                }
                while (parent != null)
                {
                    path = GetNodeName(parent) + path;
                    parent = parent.ParentNode;
                }
            }
            return path;
        }

        /// <summary>
        /// Exports the library project as JSON, runs the external tool to build an archive, and
        /// extracts it into the Default culture folder. It returns true only when the archive was
        /// produced and extracted. Missing tools, a missing exporter, export failures and non-zero
        /// exit codes throw instead of returning false.
        /// </summary>
        internal bool CreateDocumentation(DocCreationArguments dca)
        {
            bool bReturn = false;
            string stCultureFolder = Path.Combine(dca.LibraryRootPath, DEFAULT_CULTURE);
            if (!Directory.Exists(stCultureFolder))
                Directory.CreateDirectory(stCultureFolder);
            string stLibFolder = GetLibFolder(dca.LibraryCompany, dca.LibraryTitle, dca.LibraryVersion);
            if (string.IsNullOrEmpty(stLibFolder))
                return false;
            stLibFolder = stLibFolder.Replace('\\', '_');
            stLibFolder = stLibFolder.Replace('/', '_');
            stLibFolder = stLibFolder.Replace('.', '_');

            string stLibTitle = dca.LibraryTitle;
            // Invalid path characters in the title become underscores, so it can serve as the base
            // name of the JSON and archive files.
            char[] charInvalidFolders = Path.GetInvalidPathChars();
            foreach (char c in charInvalidFolders)
            {
                stLibTitle = stLibTitle.Replace(c, '_');
            }

            NextTask(dca.ProgressCallback, Strings.ProgressDocExporting, -1, string.Empty);

            // The executable is checked before the costly export, unlike the per-project overload.
            string stExecutable = GetLibDocExecutablePath();
            if (!AuthFile.Exists(stExecutable))
            {
                throw new DocumentationScriptingNotAvailableException(stExecutable);
            }

            IJSONDocExport docExporter = APEnvironment.JSONDocExporterOrNull;
            if (docExporter == null)
                throw new DocumentationExportNotAvailableException();

            string stTempFolder = APEnvironment.Engine.TemporaryFileService.GetTempFolder(stLibFolder);
            string stTempArchive = Path.Combine(stTempFolder, stLibTitle + ".json");
            string stDocJson = string.Empty;
            try
            {
                // Any exporter exception is replaced by DocumentationExportFailedException, and
                // the original exception is not kept.
                stDocJson = docExporter.Export(dca.ProjectHandle, stTempFolder, PELTELOR.ElreVia.DocExport.Formatting.None);
            }
            catch
            {
                throw new DocumentationExportFailedException(string.Format(Strings.DocExportFailed, Array.Empty<object>()));
            }
            // An empty export skips the tool entirely and returns false.
            if (!string.IsNullOrEmpty(stDocJson))
            {
                using (AuthFileStream filestream = AuthFile.OpenWrite(stTempArchive))
                {
                    using (StreamWriter sw = new StreamWriter(filestream))
                    {
                        sw.Write(stDocJson);
                    }
                }

                NextTask(dca.ProgressCallback, Strings.ProgressDocCreating, -1, string.Empty);

                string stLibDocument = Path.Combine(stTempFolder, stLibTitle + ".lmd");
                string stParameter;

                // The tool is called as make "<json>" "<lmd>", with both paths quoted so spaces
                // survive.
                stParameter = string.Format("make \"{0}\" \"{1}\"", stTempArchive, stLibDocument);
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.Arguments = stParameter;
                psi.FileName = stExecutable;
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                psi.RedirectStandardError = true;

                string stReturnValue = string.Empty;
                int result;
                using (Process proc = Process.Start(psi))
                {
                    // Standard error is read to the end before waiting, so a tool that writes a
                    // lot of output cannot block on a full pipe while this method waits for it to
                    // exit.
                    stReturnValue = proc.StandardError.ReadToEnd();
                    proc.WaitForExit();
                    result = proc.ExitCode;
                }
                // Any non-zero exit code throws, so its stderr output is never shown as messages.
                if (result != 0)
                {
                    throw new DocumentationExportFailedException(string.Format(Strings.DocScriptingErrorCode, result));
                }

                if (AuthFile.Exists(stLibDocument))
                {
                    NextTask(dca.ProgressCallback, Strings.ProgressDocExtracting, -1, string.Empty);

                    // Unzip deletes the whole Default culture folder first, replacing any earlier
                    // generation completely.
                    Unzip(stLibDocument, stCultureFolder);
                    bReturn = true;
                }
                // Runs whenever the tool exited with 0, even when no archive was produced, so the
                // OK message or the reported warnings still appear.
                ShowLibDocResults(stReturnValue, dca.ProjectHandle, stCultureFolder);
            }
            return bReturn;
        }

        /// <summary>
        /// Builds documentation for an arbitrary project in a fresh temp folder and returns the
        /// path of the produced .lmd archive, or null when the export is empty or the tool produced
        /// no archive.
        /// </summary>
        internal string CreateDocumentation(int nProjectHandle, IProgressCallback callback)
        {
            NextTask(callback, Strings.ProgressDocExporting, -1, string.Empty);

            IJSONDocExport docExporter = APEnvironment.JSONDocExporterOrNull;
            if (docExporter == null)
                throw new DocumentationExportNotAvailableException();
            // One GUID names both the work folder and the extraction folder, so concurrent runs do
            // not share files.
            Guid guidTempFolder = Guid.NewGuid();
            string stTempFolderName = string.Format("doc_{0}", guidTempFolder.ToString());
            string stTempFolder = APEnvironment.Engine.TemporaryFileService.GetTempFolder(stTempFolderName);
            string stDocJson = string.Empty;
            try
            {
                stDocJson = docExporter.Export(nProjectHandle, stTempFolder, PELTELOR.ElreVia.DocExport.Formatting.None);
            }
            catch
            {
                throw new DocumentationExportFailedException(string.Format(Strings.DocExportFailed, Array.Empty<object>()));
            }
            if (!string.IsNullOrEmpty(stDocJson))
            {
                string stInputFile = Path.Combine(stTempFolder, "doc.json");

                using (AuthFileStream authFile = AuthFile.OpenWrite(stInputFile))
                {
                    using (StreamWriter sw = new StreamWriter(authFile))
                    {
                        sw.Write(stDocJson);
                    }
                }

                NextTask(callback, Strings.ProgressDocCreating, -1, string.Empty);

                string stExecutable = GetLibDocExecutablePath();
                if (!AuthFile.Exists(stExecutable))
                {
                    throw new DocumentationScriptingNotAvailableException(stExecutable);
                }
                string stOutputFile = Path.Combine(stTempFolder, "doc.lmd");
                string stParameter;

                // Same "make" invocation as the library overload, with fixed file names doc.json
                // and doc.lmd.
                stParameter = string.Format("make \"{0}\" \"{1}\"", stInputFile, stOutputFile);
                // check if doc file already exists and delete it
                if (AuthFile.Exists(stOutputFile))
                    AuthFile.Delete(stOutputFile);

                ProcessStartInfo psi = new ProcessStartInfo();
                psi.Arguments = stParameter;
                psi.FileName = stExecutable;
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                psi.RedirectStandardError = true;

                string stReturnValue = string.Empty;
                int result;
                using (Process proc = Process.Start(psi))
                {
                    // Reading stderr before WaitForExit avoids a deadlock on the redirected pipe.
                    stReturnValue = proc.StandardError.ReadToEnd();
                    proc.WaitForExit();
                    result = proc.ExitCode;
                }
                if (result != 0)
                {
                    throw new DocumentationExportFailedException(string.Format(Strings.DocScriptingErrorCode, result));
                }

                if (AuthFile.Exists(stOutputFile))
                {
                    // Extraction and message reporting happen only when the tool wrote to stderr.
                    // With silent success the archive path is returned without messages, and no OK
                    // message is shown.
                    if (!string.IsNullOrEmpty(stReturnValue))
                    {
                        NextTask(callback, Strings.ProgressDocExtracting, -1, string.Empty);

                        string stFolderName = string.Format("doc_unzip_{0}", guidTempFolder.ToString());
                        string stUnzipFolder = APEnvironment.Engine.TemporaryFileService.GetTempFolder(stFolderName);
                        // Extracted separately because ShowResults needs the extracted manifest to
                        // map reported files back to objects.
                        Unzip(stOutputFile, stUnzipFolder);

                        ShowLibDocResults(stReturnValue, nProjectHandle, stUnzipFolder);
                    }
                    return stOutputFile;
                }
            }
            return null;
        }

        /// <summary>
        /// Marshals the progress update to the primary thread; a null callback is ignored.
        /// </summary>
        private void NextTask(IProgressCallback callback, string stTask, int nItemsTotal, string stItemsUnit)
        {
            if (callback != null)
            {
                APEnvironment.Engine.InvokeInPrimaryThread(new ProgressCallbackNextTaskDelegate(ProgressCallbackNextTask), new object[]
                {
                    callback,
                    stTask,
                    nItemsTotal,
                    stItemsUnit
                }, true);
            }
        }

        private void ProgressCallbackNextTask(IProgressCallback callback, string stTask, int nItemsTotal, string stItemsUnit)
        {
            callback.NextTask(stTask, nItemsTotal, stItemsUnit);
        }

        /// <summary>
        /// With the noUI command-line switch, results go straight to the console on the current
        /// thread; otherwise ShowResults is marshaled to the primary thread to fill the message
        /// view.
        /// </summary>
        private void ShowLibDocResults(string stResult, int nProjectHandle, string stLibDocPath)
        {
            CommandLine cl = new CommandLine();
            if (cl.ContainsSwitch("noUI"))
            {
                ShowResults(stResult, nProjectHandle, stLibDocPath, true);
            }
            else
            {
                APEnvironment.Engine.InvokeInPrimaryThread(new ShowLibDocResultsDelegate(ShowResults), new object[]
                {
                    stResult,
                    nProjectHandle,
                    stLibDocPath,
                    false
                }, true);
            }
        }

        /// <summary>
        /// Replaces all messages of the library-documentation category. An empty stderr yields one
        /// OK message. Otherwise each warning or error line is mapped back to a project object
        /// through the manifest mapping and the project structure.
        /// </summary>
        private void ShowResults(string stResult, int nProjectHandle, string stLibDocPath, bool bNoUI)
        {
            (APEnvironment.MessageStorage as IMessageStorage).ClearMessages(s_libDocMessageCategory);
            if (string.IsNullOrEmpty(stResult))
            {
                if (bNoUI)
                    Console.WriteLine(Strings.DocScriptingMessageCreatedOK);
                else
                    APEnvironment.MessageStorage.AddMessage(s_libDocMessageCategory, new LibDocMessage(nProjectHandle, Guid.Empty, Strings.DocScriptingMessageCreatedOK, Severity.Information));
            }
            else
            {
                string warningToken = ": WARNING: ";
                string errorToken = ": ERROR: ";

                // stLibDocPath is the extracted culture folder, whose manifest supplies the
                // file-to-object mapping and the format version.
                string stReportPath = Path.Combine(stLibDocPath, MANIFEST_FILENAME);

                Dictionary<string, string> mapping = null;
                Version version = null;
                if (AuthFile.Exists(stReportPath))
                {
                    LibDocManifest mnfest = null;
                    string json = AuthFile.ReadAllText(stReportPath, Encoding.UTF8);
                    // An unreadable manifest is ignored; mapping stays null and paths are then
                    // used as they are.
                    try
                    {
                        mnfest = Newtonsoft.Json.JsonConvert.DeserializeObject<LibDocManifest>(json);
                    }
                    catch
                    {
                    }
                    if (mnfest != null)
                    {
                        mapping = mnfest.Mapping;
                        string versionString;
                        if (mnfest.Header.TryGetValue("version", out versionString))
                            Version.TryParse(versionString, out version);
                    }
                }
                IPSNode[] allObjects = new IPSNode[] { };
                allObjects = APEnvironment.ObjectMgr.GetProjectStructure(nProjectHandle).GetAllNodes();
                Dictionary<string, Guid> documentedObjects = new Dictionary<string, Guid>();
                // Keys are display-name paths from the root with spaces turned into hyphens, for
                // example "Funcs\My-Add". The last node with a given path wins.
                foreach (IPSNode node in allObjects)
                {
                    var names = new List<string>();
                    IPSNode iterate = node;
                    while (iterate != null)
                    {
                        string stDisplayName = iterate.GetName(false);
                        stDisplayName = stDisplayName.Replace(' ', '-');
                        names.Add(stDisplayName);
                        iterate = iterate.ParentNode;
                    }
                    names.Reverse();
                    string stName = string.Join(System.IO.Path.DirectorySeparatorChar.ToString(), names.ToArray());
                    documentedObjects[stName] = node.ObjectGuid;
                }
                // The index page maps to the project information object.
                documentedObjects["index"] = Common.GUID_PROJECTINFOOBJECT;
                string stBaseFolder = null;
                bool bFirstMessage = true;
                string[] lines = stResult.Split(new string[]{ Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var stLine in lines)
                {
                    int indexError = -1;
                    int indexWarning = stLine.IndexOf(warningToken);
                    Severity severity;
                    string filepath;
                    string message;
                    // The error token is searched only when no warning token exists, so a line
                    // containing both counts as a warning.
                    if (indexWarning < 0)
                    {
                        indexError = stLine.IndexOf(errorToken);
                    }
                    // A token at position 0 has no file part and counts as no match, like a line
                    // without a token.
                    if (indexError > 0)
                    {
                        severity = Severity.Error;
                        filepath = stLine.Substring(0, indexError);
                        message = stLine.Substring(indexError + errorToken.Length);
                    }
                    else if (indexWarning > 0)
                    {
                        severity = Severity.Warning;
                        filepath = stLine.Substring(0, indexWarning);
                        message = stLine.Substring(indexWarning + warningToken.Length);
                    }
                    else
                    {
                        continue;
                    }
                    // Only the first matching line sets the base folder. If no frame.json is found
                    // above its directory, stBaseFolder stays null and every later line is skipped
                    // too.
                    if (bFirstMessage)
                    {
                        bFirstMessage = false;
                        string stDirectory = null;
                        try
                        {
                            // GetDirectoryName can throw on paths it cannot handle; that case just
                            // leaves stDirectory null.
                            stDirectory = Path.GetDirectoryName(filepath);
                        }
                        catch
                        {
                        }
                        if (!string.IsNullOrEmpty(stDirectory) && Directory.Exists(stDirectory))
                        {
                            // Walks up through parent directories until one contains frame.json;
                            // GetDirectoryName returns null at the drive root, which ends the
                            // loop.
                            while (stDirectory != null)
                            {
                                if (AuthFile.Exists(Path.Combine(stDirectory, FRAME_FILENAME)))
                                {
                                    stBaseFolder = stDirectory;
                                    break;
                                }
                                stDirectory = Path.GetDirectoryName(stDirectory);
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(stBaseFolder) || !filepath.StartsWith(stBaseFolder))
                        continue;
                    // Strips the base folder and its separator, for example
                    // "C:\out\site\pages\x.html:12" with base "C:\out\site" gives
                    // "pages\x.html:12".
                    string xpath = filepath.Substring(stBaseFolder.Length + 1);
                    // Text after the first colon is the reported line number; parts[0] is the
                    // relative file path, "pages\x.html" in the example.
                    string[] parts = xpath.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    int line = -1;
                    if (parts.Length > 1)
                    {
                        int.TryParse(parts[1], out line);
                    }
                    xpath = parts[0];
                    string folder = string.Empty;
                    string file = System.IO.Path.GetFileNameWithoutExtension(xpath);
                    // Only paths inside a subfolder are translated through the mapping; a
                    // top-level file keeps its own name with an empty folder.
                    if (xpath.IndexOf(Path.DirectorySeparatorChar) >= 1 || xpath.IndexOf('/') >= 1)
                    {
                        if (mapping != null)
                        {
                            var dir = System.IO.Path.GetDirectoryName(xpath);
                            if (version != null && version >= new Version("0.0.0.6"))
                            {
                                var fullpath = System.IO.Path.Combine(dir, file);
                                file = mapping.FirstOrDefault(entry => entry.Value == fullpath).Key;
                                if (file == null)
                                    folder = null;
                                else
                                {
                                    folder = "";
                                    file = file.Replace("pou-", "");
                                }
                            }
                            else
                            {
                                // Older manifests map the directory itself to an object folder,
                                // for example "pages" to "pou-Funcs" giving "Funcs\x". A missing
                                // key sets folder to null and drops the message.
                                if (mapping.TryGetValue(dir, out folder))
                                {
                                    folder = folder.Replace("pou-", "");
                                }
                            }
                        }
                    }

                    if (folder != null)
                    {
                        string documentObjectsPath = System.IO.Path.Combine(folder, file);
                        Guid guid;
                        // An unknown path leaves the GUID empty, so the message is still added but
                        // is not linked to any object.
                        documentedObjects.TryGetValue(documentObjectsPath, out guid);
                        if (bNoUI)
                            Console.WriteLine(severity.ToString() + ": " + message + " " + documentObjectsPath);
                        else
                            APEnvironment.MessageStorage.AddMessage(s_libDocMessageCategory, new LibDocMessage(nProjectHandle, guid, message, severity));
                    }
                }
            }
        }

        /// <summary>
        /// Builds Company\Title or Company\Title\Version, with a blank or null company becoming
        /// "(General)" and invalid path characters replaced by underscores. The title is assumed
        /// non-null; that is checked only by a debug assertion.
        /// </summary>
        public static string GetLibFolder(string stCompany, string stTitle, Version version)
        {
            Debug.Assert(stTitle != null);
            if (stCompany == null || stCompany.Trim().Length == 0)
                stCompany = "(General)";
            stCompany = stCompany.Trim();
            stTitle = stTitle.Trim();
            char[] charInvalidFolders = Path.GetInvalidPathChars();
            foreach (char c in charInvalidFolders)
            {
                stTitle = stTitle.Replace(c, '_');
                stCompany = stCompany.Replace(c, '_');
            }
            if (version != null)
                return Path.Combine(new string[]
                {
                    stCompany,
                    stTitle,
                    version.ToString()
                });
            return Path.Combine(stCompany, stTitle);
        }

        /// <summary>
        /// Unlike LibraryRootPath, this includes the version folder, giving
        /// RepositoryLocation\Company\Title\Version.
        /// </summary>
        public static string GetLibraryDocumentationRoot(string stLibTitle, string stLibCompany, Version libVersion)
        {
            string stLibFolder = GetLibFolder(stLibCompany, stLibTitle, libVersion);
            return Path.Combine(DocumentationProvider.RepositoryLocation, stLibFolder);
        }

        /// <summary>
        /// Returns the largest subfolder name that parses as a Version, compared numerically, so
        /// "1.10" beats "1.9". Names such as "latest" are ignored, and null is returned when none
        /// parse or the folder is missing.
        /// </summary>
        public Version GetNewestVersion(string stLibraryRootPath)
        {
            Debug.Assert(stLibraryRootPath != null);
            Version maxVersion = null;
            if (Directory.Exists(stLibraryRootPath))
            {
                string[] folders = Directory.GetDirectories(stLibraryRootPath, "*", SearchOption.TopDirectoryOnly);
                foreach (string folder in folders)
                {
                    string versionName = Path.GetFileName(folder);
                    Version version = null;
                    if (Version.TryParse(versionName, out version))
                    {
                        if (maxVersion == null)
                            maxVersion = version;
                        else if (version > maxVersion)
                            maxVersion = version;
                    }
                }
            }
            return maxVersion;
        }

        /// <summary>
        /// Returns the given version only if a folder named by its ToString exists, otherwise null.
        /// </summary>
        public Version GetSpecificVersion(string stLibraryRootPath, Version version)
        {
            Debug.Assert(stLibraryRootPath != null);
            Debug.Assert(version != null);
            string stName = version.ToString();
            if (Directory.Exists(Path.Combine(stLibraryRootPath, stName)))
                return version;
            return null;
        }

        /// <summary>
        /// Resolved once per process from the "Library Documentation" entry in
        /// Settings\RepositoryLocations.ini under the installation root. The current profile's
        /// section is preferred, then "Default". Any failure falls back to the common application
        /// data folder, and whichever value is chosen is kept.
        /// </summary>
        public static string RepositoryLocation
        {
            get
            {
                if (s_stRepositoryLocation != null)
                    return s_stRepositoryLocation;

                try
                {
                    string installationFolder = ComponentManager.Singleton.RootFolder;
                    string settingsFolder = Path.Combine(installationFolder, "Settings");
                    string registryFile = Path.Combine(settingsFolder, "RepositoryLocations.ini");
                    if (AuthFile.Exists(registryFile))
                    {
                        IniFile iniFile = new IniFile();
                        iniFile.Load(registryFile);
                        IniSection iniSection = iniFile.ReadSection(APEnvironment.ProfileName);
                        if (iniSection == null)
                            iniSection = iniFile.ReadSection("Default");
                        if (iniSection != null)
                        {
                            IniSectionEntry docLibEntry = iniSection.GetSectionEntry(@"Library Documentation");
                            if (docLibEntry != null)
                            {
                                // Relative entries are resolved against the settings folder.
                                s_stRepositoryLocation = Common.EnsureAbsolutePath(settingsFolder, docLibEntry.GetValue());
                            }
                        }
                    }
                }
                catch
                {
                }
                if (s_stRepositoryLocation == null)
                    s_stRepositoryLocation = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "AP", "LibDoc");

                return s_stRepositoryLocation;
            }
        }

        /// <summary>
        /// Interface entry point using the newest available documentation version.
        /// </summary>
        public Uri TryGetLibraryDocumentation(string stDisplayName, Guid objectGuid, out bool bManifestFound, out Version version)
        {
            return TryGetLibraryDocumentation(stDisplayName, objectGuid, false, out bManifestFound, out version);
        }

        /// <summary>
        /// Interface entry point that only accepts documentation for the installed library version.
        /// </summary>
        public Uri TryGetLibraryDocumentationSpecificVersion(string stDisplayName, Guid objectGuid, out bool bManifestFound)
        {
            Version version;
            return TryGetLibraryDocumentation(stDisplayName, objectGuid, true, out bManifestFound, out version);
        }

        /// <summary>
        /// Throws DocumentationScriptingNotInstalledException when no provider is registered;
        /// whether the file exists is checked by the callers.
        /// </summary>
        public string GetLibDocExecutablePath()
        {
            ILibDocProvider libDocProvider = APEnvironment.LibDocProviderOrNull;
            if (libDocProvider == null)
            {
                throw new DocumentationScriptingNotInstalledException();
            }
            return libDocProvider.ExecutablePath;
        }

        /// <summary>
        /// Runs after the field initializers and assigns the same values again; it is also the only
        /// place the message category is created.
        /// </summary>
        static DocumentationProvider()
        {
            DEFAULT_CULTURE = "Default";
            MANIFEST_FILENAME = "manifest.json";
            FRAME_FILENAME = "frame.json";
            s_buffer = new byte[4096];
            s_ShownUris = new Dictionary<string, Uri>();
            s_CollectedUris = new Dictionary<string, string>();
            s_docCreated = new LList<int>();
            s_LibVersions = new Dictionary<string, Version>();
            s_libDocMessageCategory = new LibDocMessageCategory();
            s_stRepositoryLocation = null;
        }
        #region ILibraryDocumentationProvider Members

        /// <summary>
        /// Returns the extensions declared in the manifest of the culture or Default folder chosen
        /// by GetBasePath. It returns null when there is no folder, no manifest or no extensions.
        /// Unlike Index, a malformed manifest throws here.
        /// </summary>
        public IDictionary<string, ILibDocExtension> GetExtensions(string stDisplayName)
        {
            string basePath = GetBasePath(stDisplayName);
            if (basePath != null)
            {
                string manifestPath = Path.Combine(basePath, MANIFEST_FILENAME);
                if (!AuthFile.Exists(manifestPath))
                    return null;
                LibDocManifest mnfest = null;
                string json = AuthFile.ReadAllText(manifestPath, Encoding.UTF8);
                try
                {
                    mnfest = Newtonsoft.Json.JsonConvert.DeserializeObject<LibDocManifest>(json);
                }
                catch
                {
                    throw new Exception("Error during reading documentation manifest");
                }
                if (mnfest != null && mnfest.Extensions != null)
                {
                    return mnfest.Extensions.ToDictionary(kvp => kvp.Key, kvp => (ILibDocExtension)kvp.Value);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the documentation folder for the installed version, preferring the current
        /// culture over Default, or null when the library or both folders are missing.
        /// </summary>
        public string GetBasePath(string stDisplayName)
        {
            if (stDisplayName == null)
                throw new ArgumentNullException(stDisplayName);

            int nProjectHandle;
            string stCompany;
            string stTitle;
            Version verVersion;
            string stLibDocRootPath = LibraryRootPath(stDisplayName, out nProjectHandle, out stTitle, out stCompany, out verVersion);
            if (!string.IsNullOrEmpty(stLibDocRootPath))
            {
                // verVersion is non-null here because LibraryRootPath returns a non-empty path
                // only when the library was found and its version set.
                stLibDocRootPath = Path.Combine(stLibDocRootPath, verVersion.ToString());

                string stCulture = Common.CulturePath;
                {
                    string basePath = Path.Combine(stLibDocRootPath, stCulture);
                    if (Directory.Exists(basePath))
                        return basePath;
                }

                {
                    string basePath = Path.Combine(stLibDocRootPath, DEFAULT_CULTURE);
                    if (Directory.Exists(basePath))
                        return basePath;
                }
            }
            return null;
        }

        #endregion
    }
}
