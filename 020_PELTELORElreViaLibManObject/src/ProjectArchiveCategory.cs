namespace PELTELOR.ElreVia.LibManObject
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    using PELTELOR.ElreVia.Utilities;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Components;

    using PELTELOR.ElreVia.ProjectArchive;
    using PELTELOR.ElreVia.Compression.Checksums;

    /// <summary>Category that is responsible for archiving source libraries.</summary>
    /// <seealso cref="PELTELOR.ElreVia.ProjectArchive.IProjectArchiveCategory4" />
    [TypeGuid("{E179EBB1-79B1-40b1-8583-9F7105500317}")]
    public class ProjectArchiveCategory : IProjectArchiveCategory4
    {
        /// <summary>
        /// A unique ID of this instance a <see cref="ProjectArchiveCategory"/> object to distinguish his from others.
        /// </summary>
        private string _thisInstance = Guid.NewGuid().ToString();

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ProjectArchiveCategoryName"); }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description
        {
            get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ProjectArchiveCategoryDescription"); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is selected by default.
        /// </summary>
        public bool SelectByDefault
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the archive item ids.
        /// </summary>
        /// <param name="nProjectHandle">The project handle.</param>
        /// <returns>IEnumerable&lt;System.String&gt;.</returns>
        public IEnumerable<string> GetArchiveItemIds(int nProjectHandle)
        {
            // Only the primary project gets library items; a handle of any other open project
            // yields an empty list, so libraries are never archived twice when several projects
            // are open.
            if (APEnvironment.Engine.Projects.PrimaryProject is null || APEnvironment.Engine.Projects.PrimaryProject.Handle != nProjectHandle)
                return Array.Empty<string>();

            var filteredArchiveItemIds = new LList<string>();

            foreach (IProject project in APEnvironment.Engine.Projects.Projects)
            {
                // Only loaded library and compiled-library projects count; a library project that
                // the managed library manager cannot find in any repository is skipped because
                // there is no installed file to copy into the archive.
                if (!project.HasAttribute(ProjectAttributes.Library) && !project.HasAttribute(ProjectAttributes.CompiledLibrary))
                    continue;
                IManagedLibraryRepository repository;
                var lib = APEnvironment.ManagedLibraryMgr.FindLibrary(project.Id, out repository);
                if (lib is null)
                    continue;
                string stFilePath = project.Path;

                string stArchiveItemId = string.Format("{0}   {1}", lib.DisplayName, Path.GetFileName(stFilePath));
                filteredArchiveItemIds.Add(stArchiveItemId);
            }

            return filteredArchiveItemIds;
        }

        /// <summary>
        /// Gets the display name of the archive item with the specified ID.
        /// </summary>
        /// <param name="stArchiveItemId">The archive item ID.</param>
        /// <returns>The display name of the archive item.</returns>
        public string GetArchiveItemDisplayName(string stArchiveItemId)
        {
            return GetLibNameFromItemId(stArchiveItemId);
        }

        /// <summary>
        /// Finishes archive item operations.
        /// </summary>
        /// <param name="stProjectFilePath">Full path of the project.</param>
        /// <param name="stArchiveItemIds">Archive item IDs to perform operations on.</param>
        public void FinishArchiveItems(string stProjectFilePath, string[] stArchiveItemIds)
        {
            FinishArchiveItems(stProjectFilePath, null, null, stArchiveItemIds);
        }

        /// <summary>
        /// Finishes archive item operations.
        /// </summary>
        /// <param name="stProjectFilePath">Full path of the project.</param>
        /// <param name="stDeviceRepositoryPath">Repository ID of the device repository into which all device profiles that belong to the specified archive are to be restore to.</param>
        /// <param name="stLibraryRepositoryPath">Repository ID of the library repository into which all libraries that belong to the specified archive are to be restore to.</param>
        /// <param name="stArchiveItemIds">Archive item IDs to perform operations on.</param>
        /// <remarks>The implementation of this method should ensure that the operation is fully applied or not at all.</remarks>
        public void FinishArchiveItems(string stProjectFilePath, string? stDeviceRepositoryPath, string? stLibraryRepositoryPath, string[] stArchiveItemIds)
        {
            // An unknown or null repository path or name falls back to the repository at index 0,
            // the same choice ExtractArchiveItem makes, so the compound operation is closed on the
            // repository where it was opened.
            IManagedLibraryRepository repository = FindLibraryRepository(stLibraryRepositoryPath)
                ?? APEnvironment.ManagedLibraryMgr.GetRepository(0)!;
            // ExtractArchiveItem opens a compound operation on the first library it installs and
            // leaves it open across all items; this is the single place that closes it, once all
            // items are done.
            if (((IManagedLibraryManager8)APEnvironment.ManagedLibraryMgr).IsInCompoundOperation(repository))
                ((IManagedLibraryManager8)APEnvironment.ManagedLibraryMgr).EndCompoundOperation(repository);
        }

        /// <summary>
        /// Without the separator the whole ID is taken as the library name, so an ID with no file
        /// part still resolves to a name.
        /// </summary>
        private static string GetLibNameFromItemId(string stArchiveItemId)
        {
            int index = stArchiveItemId.IndexOf("   ");
            if (index >= 0)
                return stArchiveItemId.Substring(0, index);
            return stArchiveItemId;
        }

        /// <summary>
        /// The separator is three characters long, hence index + 3. With no separator the file name
        /// is empty, not null.
        /// </summary>
        private static string GetLibFilenameFromItemId(string stArchiveItemId)
        {
            int index = stArchiveItemId.IndexOf("   ");
            if (index >= 0)
                return stArchiveItemId.Substring(index + 3);
            return string.Empty;
        }

        /// <summary>
        /// Saves the archive item.
        /// </summary>
        /// <param name="nProjectHandle">The project handle.</param>
        /// <param name="stArchiveItemId">The archive item id.</param>
        /// <param name="stream">The stream to write the data to.</param>
        public void SaveArchiveItem(int nProjectHandle, string stArchiveItemId, Stream stream)
        {
            // The library is looked up only by the display name taken from the ID; the file-name
            // part is used only on extraction.
            var lib = APEnvironment.ManagedLibraryMgr.FindLibrary(GetLibNameFromItemId(stArchiveItemId), out IManagedLibraryRepository repo);
            string stLibraryPath = APEnvironment.ManagedLibraryMgr.GetFilePath(lib);
            AuthFileStream? file = null;
            try
            {
                file = AuthFile.OpenRead(stLibraryPath);
                int count;
                // Copies the installed library file unchanged in 64 KB chunks through the shared
                // static buffer, so calls must not run at the same time on different threads.
                while ((count = file.Read(s_buffer, 0, s_buffer.Length)) > 0)
                    stream.Write(s_buffer, 0, count);
            }
            finally
            {
                if (file != null)
                    file.Close();
            }
        }

        /// <summary>
        /// Computes the CRC32 of a whole file. It is used to skip reinstalling a library whose
        /// archived bytes match the installed copy.
        /// </summary>
        private static long GetFileChecksum(string stPath)
        {
            var crc32 = new Crc32();
            using (Stream stream = AuthFile.OpenRead(stPath))
            {
                int count;
                while ((count = stream.Read(s_buffer, 0, s_buffer.Length)) > 0)
                    crc32.Update(s_buffer, 0, count);
            }
            return crc32.Value;
        }

        /// <summary>
        /// Extracts the archive item.
        /// </summary>
        /// <param name="stProjectFilePath">The project file path.</param>
        /// <param name="stArchiveItemId">The archive item id.</param>
        /// <param name="stream">The stream to read the data from.</param>
        /// <param name="notifyHandler">The notify handler.</param>
        /// <returns>System.Boolean.</returns>
        public bool ExtractArchiveItem(string stProjectFilePath, string stArchiveItemId, Stream stream, IExtractProjectArchiveNotifyHandler notifyHandler)
        {
            return ExtractArchiveItem(stProjectFilePath, null, null, stArchiveItemId, stream, notifyHandler);
        }

        /// <summary>
        /// Extracts the archive item.
        /// </summary>
        /// <param name="stProjectFilePath">The project file path.</param>
        /// <param name="stDeviceRepositoryPath">The device repository path.</param>
        /// <param name="stLibraryRepositoryPath">The library repository path.</param>
        /// <param name="stArchiveItemId">The archive item id.</param>
        /// <param name="stream">The stream to read the data from.</param>
        /// <param name="notifyHandler">The notify handler.</param>
        /// <returns>System.Boolean.</returns>
        public bool ExtractArchiveItem(string stProjectFilePath, string? stDeviceRepositoryPath, string? stLibraryRepositoryPath, string stArchiveItemId, Stream stream, IExtractProjectArchiveNotifyHandler notifyHandler)
        {
            string stLibName = GetLibNameFromItemId(stArchiveItemId);
            string libFilename = GetLibFilenameFromItemId(stArchiveItemId);
            string? libFilePath = null;
            AuthFileStream? file = null;

            try
            {
                // Only the file-name part of the ID is kept, so a stored path cannot leave the
                // temp folder. An empty file part makes this the temp folder itself.
                libFilePath = Path.Combine(Path.GetTempPath(), Path.GetFileName(libFilename));
                file = AuthFile.Create(libFilePath);
                var crc32Archived = new Crc32();
                int count;
                while ((count = stream.Read(s_buffer, 0, s_buffer.Length)) > 0)
                {
                    file.Write(s_buffer, 0, count);
                    crc32Archived.Update(s_buffer, 0, count);
                }

                // The temp file has to be closed before InstallLibrary reads it, and file is
                // cleared so the finally block does not close it a second time.
                file.Close();
                file = null;

                IManagedLibraryRepository repository = FindLibraryRepository(stLibraryRepositoryPath)
                    ?? APEnvironment.ManagedLibraryMgr.GetRepository(0)!;

                var libExisting = APEnvironment.ManagedLibraryMgr.GetLibrary(repository, stLibName);
                string? libPathExisting = libExisting != null ? APEnvironment.ManagedLibraryMgr.GetFilePath(libExisting) : null;
                // -1 stands for "not installed" or "file missing". A CRC32 value is never negative
                // when held in a long, so a missing library always counts as different and gets
                // installed.
                long libFileChecksumExisting = (libPathExisting != null && AuthFile.Exists(libPathExisting)) ? GetFileChecksum(libPathExisting) : -1;
                // Identical bytes skip installation and fall through to return true; only a
                // changed or missing library is installed.
                if (crc32Archived.Value != libFileChecksumExisting)
                {
                    // A compound operation is started only once per repository; the matching end
                    // call is in FinishArchiveItems.
                    if (!((IManagedLibraryManager8)APEnvironment.ManagedLibraryMgr).IsInCompoundOperation(repository))
                        ((IManagedLibraryManager8)APEnvironment.ManagedLibraryMgr).BeginCompoundOperation(repository);

                    var overwriteHandler = new PromptOverwriteHandler(notifyHandler, stLibName);
                    QueryOverwriteDelegate query = new QueryOverwriteDelegate(overwriteHandler.QueryOverwriteCallback);
                    APEnvironment.ManagedLibraryMgr.InstallLibrary(repository, libFilePath, query);
                    // Returns false only when the user chose Abort in the overwrite prompt, which
                    // ends extraction of further items.
                    return overwriteHandler.Continue;
                }
            }
            finally
            {
                if (file != null)
                    file.Close();

                // try multiple times because a library file handle might have not been freed at this point
                if (libFilePath != null)
                {
                    // Tries up to 10 times with 250 ms pauses, about 2.5 s in total. The temp file
                    // may stay behind if its handle is still held after that.
                    for (int i = 0; i < 10; i++)
                    {
                        try
                        {
                            if (AuthFile.Exists(libFilePath))
                                AuthFile.Delete(libFilePath);
                        }
                        catch (IOException)
                        {
                        }
                        if (!AuthFile.Exists(libFilePath))
                            break;
                        System.Threading.Thread.Sleep(250);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Matches either the repository name or its root folder, ignoring case. A null argument
        /// never matches, so the caller's fallback is used.
        /// </summary>
        private static IManagedLibraryRepository? FindLibraryRepository(string? stRootPathOrName)
        {
            foreach (IManagedLibraryRepository repository in APEnvironment.ManagedLibraryMgr.GetAllRepositories())
            {
                if (stRootPathOrName != null && string.Compare(repository.Name, stRootPathOrName, StringComparison.OrdinalIgnoreCase) == 0)
                    return repository;
                if (stRootPathOrName != null && string.Compare(repository.RootFolder, stRootPathOrName, StringComparison.OrdinalIgnoreCase) == 0)
                    return repository;
            }
            return null;
        }

        /// <summary>
        /// Determines whether the specified archive item gets selected by default.
        /// </summary>
        /// <param name="archiveItemId">The archive item identifier.</param>
        /// <param name="saveArchive">The save archive flag.</param>
        /// <returns>Returns <c>true</c> in case the archive item is selected, otherwise <c>false</c>.</returns>
        public bool IsArchiveItemSelectedByDefault(string archiveItemId, bool saveArchive)
        {
            return true;
        }

        /// <summary>
        /// Handles archive item selection changing.
        /// </summary>
        /// <param name="archiveItemId">The archive item identifier.</param>
        /// <param name="selecting">Indicates the action (Selecting / Unselecting).</param>
        /// <param name="saveArchive">The save archive flag.</param>
        /// <returns>If the changing has been handled.</returns>
        public bool HandleArchiveItemSelectionChanging(string archiveItemId, bool selecting, bool saveArchive)
        {
            return true;
        }

        /// <summary>
        /// Handles archive item selection changed.
        /// </summary>
        /// <param name="archiveItemId">The archive item identifier.</param>
        /// <param name="selected">If the item is selected.</param>
        /// <param name="saveArchive">The save archive flag.</param>
        public void HandleArchiveItemSelectionChanged(string archiveItemId, bool selected, bool saveArchive)
        {
        }

        /// <summary>
        /// Returns the attention text if the archive item requires the user attention.
        /// </summary>
        /// <param name="archiveItemId">he archive item identifier.</param>
        /// <param name="selected">Indicates if the category is selected.</param>
        /// <param name="saveArchive">The save archive flag.</param>
        /// <returns>Returns the text if the archive item requires the user attention.</returns>
        public string? GetRequiredUserAttention(string archiveItemId, bool selected, bool saveArchive)
        {
            string libName = GetLibNameFromItemId(archiveItemId);
            string? filename = GetLibFilenameFromItemId(archiveItemId);

            ProjectArchiveItemRequiredUserAttentionCallback? callback = null;
            // An OEM customization may supply a callback that decides the attention text; it wins
            // only when it sets handled to true.
            if (APEnvironment.Engine.OEMCustomization.HasValue("LibManObject", "ProjectArchiveCategory_GetRequiredUserAttention"))
            {
                callback = APEnvironment.Engine.OEMCustomization.GetValue("LibManObject", "ProjectArchiveCategory_GetRequiredUserAttention") as ProjectArchiveItemRequiredUserAttentionCallback;
            }

            if (callback != null)
            {
                bool handled;
                string result = callback(libName, filename, selected, saveArchive, out handled);
                if (handled)
                    return result;
            }

            // Only saving with the item selected triggers a warning, and only for source
            // libraries. An extension containing "compiled-library" marks a compiled one that
            // needs no warning.
            if (saveArchive && selected)
            {
                if (filename != null && Path.GetExtension(filename).ToLowerInvariant().Contains("compiled-library"))
                    return null;
                return string.Format(Strings.SourceLibraryInProjectArchiveAttention, libName);
            }
            return null;
        }

        private static readonly byte[] s_buffer = new byte[1024 * 64]; // 64 KB
    }

    /// <summary>
    /// Adapts the archive notify handler to the library manager's overwrite query. It tracks in
    /// Continue whether the user aborted the whole extraction.
    /// </summary>
    internal class PromptOverwriteHandler
    {
        public bool Continue { get; private set; }

        private IExtractProjectArchiveNotifyHandler _notifyHandler;
        private string _libName;

        public PromptOverwriteHandler(IExtractProjectArchiveNotifyHandler notifyHandler, string libName)
        {
            Continue = true;
            _notifyHandler = notifyHandler;
            _libName = libName;
        }

        public bool QueryOverwriteCallback()
        {
            // Without a notify handler nothing is overwritten, but the extraction carries on.
            PromptOverwriteResult result = PromptOverwriteResult.StopOverwrite;
            if (_notifyHandler != null)
                result = _notifyHandler.PromptOverwrite(_libName, null);
            switch (result)
            {
                case PromptOverwriteResult.ContinueOverwrite:
                    return true;
                case PromptOverwriteResult.StopOverwrite:
                    return false;
                // Abort refuses this overwrite and also sets Continue to false, which
                // ExtractArchiveItem returns so that extraction stops.
                case PromptOverwriteResult.Abort:
                    Continue = false;
                    return false;
                default:
                    return false;
            }
        }
    }
}
