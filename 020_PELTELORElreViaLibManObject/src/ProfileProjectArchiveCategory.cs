namespace PELTELOR.ElreVia.LibManObject
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PELTELOR.ElreVia.Utilities;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Components;

    using PELTELOR.ElreVia.ProjectArchive;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.DeviceObject;

    /// <seealso cref="PELTELOR.ElreVia.ProjectArchive.IProjectArchiveCategory" />
    [TypeGuid("{AC6D1E35-07F7-433f-83E9-CC687D41A74D}")]
    public class ProfileProjectArchiveCategory : IProjectArchiveCategory
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get { return Strings.ProfileProjectArchiveCategoryName; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description
        {
            get { return Strings.ProfileProjectArchiveCategoryDescription; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is selected by default.
        /// </summary>
        public bool SelectByDefault
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the archive item ids.
        /// </summary>
        /// <param name="nProjectHandle">The project handle.</param>
        /// <returns>IEnumerable&lt;System.String&gt;.</returns>
        public IEnumerable<string> GetArchiveItemIds(int nProjectHandle)
        {
            // Library dependencies have been added in build 18.
            if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 18, 0))
                return Array.Empty<string>();

            // Get a hashset of all loaded libraries.
            var loadedLibraries = new LHashSet<string>();
            // Project IDs are lower-cased so they can be compared with the lower-cased profile
            // resolutions in CollectPlaceholders.
            foreach (IProject project in APEnvironment.Engine.Projects.Projects)
            {
                if (!project.HasAttribute(ProjectAttributes.Library) && !project.HasAttribute(ProjectAttributes.CompiledLibrary))
                    continue;

                loadedLibraries.Add(project.Id.ToLowerInvariant());
            }

            // Find all device objects in the project and get a hashset of all placeholders that are referenced by devices.
            var validPlaceholders = new LHashSet<string>();
            // Each device adds the placeholders of its own target settings. The list is built only
            // from devices actually present in the project.
            foreach (Guid guid in APEnvironment.ObjectMgr.GetAllObjects(nProjectHandle))
            {
                if (typeof(IDeviceObject).IsAssignableFrom(APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, guid).ObjectType))
                    CollectPlaceholders((IDeviceObject)APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, guid).Object, loadedLibraries, validPlaceholders);
            }

            // Get all placeholders that are referenced by library profiles.
            CollectPlaceholders(null, loadedLibraries, validPlaceholders);

            // Each item ID is a placeholder name. Only placeholders whose profile resolves to a
            // loaded library are included.
            return validPlaceholders;
        }

        /// <summary>
        /// A null device object means no target settings, so only the placeholders of the general
        /// library profile are collected.
        /// </summary>
        private void CollectPlaceholders(IDeviceObject deviceObject, ISet<string> loadedLibraries, ISet<string> usedPlaceholders)
        {
            PlaceholderResolution placeholderResolution = new PlaceholderResolution();

            var targetSettings = deviceObject != null ? APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(deviceObject.DeviceIdentification) : null;
            var placeholders = placeholderResolution.GetPlaceholderNames(targetSettings);

            foreach (string placeholder in placeholders)
            {
                var profileEntry = APEnvironment.ManagedLibraryMgr.LibraryProfileMgr.Resolve(placeholder);
                if (profileEntry != null)
                {
                    string profileTargetAsLibDisplayName = profileEntry.Resolution;
                    // The resolution is normalised to the "name, version (company)" form so it can
                    // match a loaded library project ID. If it cannot be parsed, the raw
                    // resolution is compared instead.
                    if (InternalDisplayNameParser.ParseDisplayName(profileEntry.Resolution, out string libName, out ILibraryVersion connectedLibVersion, out string company))
                        profileTargetAsLibDisplayName = string.Format("{0}, {1} ({2})", libName, connectedLibVersion, company);

                    if (loadedLibraries.Contains(profileTargetAsLibDisplayName.ToLowerInvariant()))
                        usedPlaceholders.Add(placeholder);
                }
            }
        }

        /// <summary>
        /// Gets the display name of the archive item with the specified ID.
        /// </summary>
        /// <param name="stArchiveItemId">The archive item ID.</param>
        /// <returns>The display name of the archive item.</returns>
        public string GetArchiveItemDisplayName(string stArchiveItemId)
        {
            return stArchiveItemId;
        }

        /// <summary>
        /// Saves the archive item.
        /// </summary>
        /// <param name="nProjectHandle">The project handle.</param>
        /// <param name="stArchiveItemId">The archive item id.</param>
        /// <param name="stream">The stream to write the data to.</param>
        public void SaveArchiveItem(int nProjectHandle, string stArchiveItemId, System.IO.Stream stream)
        {
            var mgr = APEnvironment.ManagedLibraryMgr.LibraryProfileMgr;
            var entry = mgr.Resolve(stArchiveItemId);
            // Exports just the one entry that the placeholder resolves to.
            mgr.Export(stream, new ILibraryProfileEntry[] { entry });
        }

        /// <summary>
        /// Extracts the archive item.
        /// </summary>
        /// <param name="stProjectFilePath">The project file path.</param>
        /// <param name="stArchiveItemId">The archive item id.</param>
        /// <param name="stream">The stream to read the data from.</param>
        /// <param name="notifyHandler">The notify handler.</param>
        /// <returns>System.Boolean.</returns>
        public bool ExtractArchiveItem(string stProjectFilePath, string stArchiveItemId, System.IO.Stream stream, IExtractProjectArchiveNotifyHandler notifyHandler)
        {
            bool bResult = true;

            APEnvironment.ManagedLibraryMgr.LibraryProfileMgr.Import(stream, (existingEntry, newEntry) =>
            {
                // The overwrite prompt runs only when Import reports a conflict with an existing
                // entry. Only Abort, or an unknown result, makes the method return false.
                var result = notifyHandler.PromptOverwrite(stArchiveItemId, null);
                switch (result)
                {
                    case PromptOverwriteResult.ContinueOverwrite:
                        bResult = true;
                        return true;
                    case PromptOverwriteResult.StopOverwrite:
                        bResult = true;
                        return false;
                    case PromptOverwriteResult.Abort:
                    default:
                        bResult = false;
                        return false;
                }
            });
            return bResult;
        }

        /// <summary>
        /// Finishes archive item operations.
        /// </summary>
        /// <param name="stProjectFilePath">Full path of the project.</param>
        /// <param name="stArchiveItemIds">Archive item IDs to perform operations on.</param>
        public void FinishArchiveItems(string stProjectFilePath, string[] stArchiveItemIds) { }
    }
}
