/*
 * Brings a LibMan object in line with a set of required libraries. EnsureLibrariesLoaded and
 * AddLibrary first scan the object's items to find unmet requirements, then load only those
 * through the library loader. Placeholder libraries match by placeholder name and interface
 * libraries by exact display name, and version checks parse display names into title, version and
 * company. The scan sets Pinned on each requirement an item already covers, and RemoveLibrary does
 * nothing for a pinned requirement. CollectTooOldPlaceholderResolutions reports placeholders whose
 * effective resolution is older than the required default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.PlcLogicObject;

namespace PELTELOR.ElreVia.LibManObject
{
    internal class LibManObjectFacade : ILibManObjectFacade
    {
        /// <summary>
        /// System.Version rejects negative components with ArgumentOutOfRangeException, so each
        /// parsed part is clamped; for example -1 becomes 0.
        /// </summary>
        private int GetVersionPart(int iPart)
        {
            if (iPart < 0)
                return 0;

            return iPart;
        }

        /// <summary>
        /// Title and company come back through the out parameters whatever the version kind; a name
        /// without an ExactVersion yields new Version(), which is 0.0 and sorts below every
        /// four-part version.
        /// </summary>
        private Version GetVersion(string stDisplayName, out string stTitle, out string stCompany)
        {
            ILibraryVersion libraryVersion;
            InternalDisplayNameParser.ParseDisplayName(stDisplayName, out stTitle, out libraryVersion, out stCompany);
            var exactVersion = libraryVersion as ExactVersion;
            if (exactVersion != null)
                return new Version(GetVersionPart(exactVersion.Major), GetVersionPart(exactVersion.Minor), GetVersionPart(exactVersion.Build), GetVersionPart(exactVersion.Revision));

            return new Version();
        }

        private bool IsEqualOrNewerVersion(string stDisplayNameLibManItem, string stDisplayNameRequired, out Version versionLibManItem, out Version versionRequired)
        {
            string stTitle, stCompany;
            versionLibManItem = GetVersion(stDisplayNameLibManItem, out stTitle, out stCompany);
            versionRequired = GetVersion(stDisplayNameRequired, out stTitle, out stCompany);
            if (versionLibManItem == null || versionRequired == null)
                return false;

            return versionRequired <= versionLibManItem;
        }

        /// <summary>
        /// Compares title and company ordinally and case-sensitively, ignoring version; the two
        /// versions are handed out only so the caller can compare them, and a null item title or
        /// company gives false.
        /// </summary>
        private bool IsSameLibrary(ILibManItem lmi, IRequiredPlaceholderLibrary requiredPlaceholderLibrary, out string stTitleLibManItem, out Version versionLibManItem, out Version versionRequired)
        {
            string stCompanyLibManItem;
            versionLibManItem = GetVersion(lmi.Name, out stTitleLibManItem, out stCompanyLibManItem);
            string stCompanyRequiredPlaceholderLibrary;
            string stTitleRequiredPlaceholderLibrary;
            versionRequired = GetVersion(requiredPlaceholderLibrary.DefaultResolution, out stTitleRequiredPlaceholderLibrary, out stCompanyRequiredPlaceholderLibrary);
            if (versionLibManItem == null || versionRequired == null || stTitleLibManItem == null || stCompanyLibManItem == null)
                return false;

            return stTitleLibManItem.Equals(stTitleRequiredPlaceholderLibrary) && stCompanyLibManItem.Equals(stCompanyRequiredPlaceholderLibrary);
        }

        /// <summary>
        /// Only a placeholder item whose PlaceholderName equals the required Placeholder is a
        /// match; a match pins the requirement even without an effective resolution, and a report
        /// is built only when a resolution exists and is older than the default.
        /// </summary>
        private ITooOldPlaceholderResolution CheckTooOldPlaceholderResolution(RequiredLibrary requiredLib, ILibManItem lmi, ILibManObject libManObject, out bool bMatchesPlaceholder)
        {
            ITooOldPlaceholderResolution tooOldPlaceholderResolution = null;
            var placeholderLibManItem = lmi as IPlaceholderLibManItem;
            var requiredPlaceholderLibrary = requiredLib as RequiredPlaceholderLibrary;
            bMatchesPlaceholder = placeholderLibManItem != null && requiredPlaceholderLibrary != null && requiredPlaceholderLibrary.Placeholder == placeholderLibManItem.PlaceholderName;
            if (bMatchesPlaceholder)
            {
                if (!string.IsNullOrEmpty(placeholderLibManItem.EffectiveResolution?.DisplayName))
                {
                    Version versionInUse;
                    Version versionRequired;
                    if (!IsEqualOrNewerVersion(placeholderLibManItem.EffectiveResolution?.DisplayName, requiredPlaceholderLibrary.DefaultResolution, out versionInUse, out versionRequired))
                        tooOldPlaceholderResolution = new TooOldPlaceholderResolution(placeholderLibManItem.PlaceholderName, versionInUse, versionRequired, lmi, libManObject.MetaObject.ObjectGuid);
                }
                requiredLib.Pinned = true;
            }

            return tooOldPlaceholderResolution;
        }

        /// <summary>
        /// Each requirement is tested against the items until one satisfies it; the unsatisfied
        /// ones come back in input order.
        /// </summary>
        private IEnumerable<RequiredLibrary> DetermineLibrariesToAdd(IEnumerable<RequiredLibrary> requiredLibraries, ILibManObject libManObject)
        {
            var requiredLibrariesToAdd = new List<RequiredLibrary>();
            Version versionLibManItem;
            Version versionRequired;
            foreach (var requiredLibrary in requiredLibraries)
            {
                // Check if associated library already there
                var bFound = false;
                for (int i = 0, x = libManObject.Count; !bFound && i < x; ++i)
                {
                    var lmi = libManObject[i];
                    var placeholderLibManItem = lmi as IPlaceholderLibManItem;
                    var requiredPlaceholderLibrary = requiredLibrary as RequiredPlaceholderLibrary;

                    var requiredInterfaceLibrary = requiredLibrary as RequiredInterfaceLibrary;

                    if (placeholderLibManItem != null && requiredPlaceholderLibrary != null && requiredPlaceholderLibrary.Placeholder == placeholderLibManItem.PlaceholderName)
                    {
                        // there exists a resolution, check version and pin for update computation
                        if (!string.IsNullOrEmpty(placeholderLibManItem.EffectiveResolution?.DisplayName))
                            bFound = IsEqualOrNewerVersion(placeholderLibManItem.EffectiveResolution?.DisplayName, requiredPlaceholderLibrary.DefaultResolution, out versionLibManItem, out versionRequired);

                        // Pinned is set on the passed requirement itself for every placeholder
                        // match, satisfied or not.
                        requiredLibrary.Pinned = true;
                    }
                    else if (requiredInterfaceLibrary != null && requiredInterfaceLibrary.DisplayName == lmi.Name)
                    {
                        // library already there, don't add it to LibMan after all
                        bFound = true;
                        requiredLibrary.Pinned = true;
                    }
                    else
                    {
                        string stTitleLibManItem;
                        Version versionDefaultResolution;
                        // A placeholder with the same title and company as this item but an older
                        // item version only triggers an information message; it never counts as
                        // found.
                        if (requiredPlaceholderLibrary != null && IsSameLibrary(lmi, requiredPlaceholderLibrary, out stTitleLibManItem, out versionLibManItem, out versionDefaultResolution))
                        {
                            if (versionLibManItem < versionDefaultResolution)
                                APEnvironment.MessageService.Information(string.Format(Strings.VersionTooOld_Error, stTitleLibManItem, versionLibManItem, versionDefaultResolution), "VersionTooOld_Error");
                        }
                    }
                }

                // If not found, add it to the libraries to add
                if (!bFound)
                {
                    requiredLibrariesToAdd.Add(requiredLibrary);
                }
            }

            return requiredLibrariesToAdd;
        }

        /// <summary>
        /// Returns the guid of the application object owning the LibMan object, or Guid.Empty when
        /// there is none; load and unload calls both pass this guid on.
        /// </summary>
        private Guid DetermineApplicationObject(ILibManObject libManObject)
        {
            var applicationGuid = libManObject.MetaObject.ObjectGuid;
            var owningObject = APEnvironment.CreateObjectMgrUtilities().FindOwningObject(libManObject.MetaObject.ProjectHandle, applicationGuid, typeof(PELTELOR.ElreVia.ApplicationObject.IApplicationObject));
            if (owningObject != null)
                return owningObject.ObjectGuid;

            return Guid.Empty;
        }

        private bool IsPlaceholderDefined(string stPlaceholder, int iProjectHandle, Guid gdApplication)
        {
            string stEffectiveResolution;
            bool bIsFixed;
            // Uses the loader's default resolver type; any non-null library counts as defined, and
            // the effective resolution and fixed flag are ignored.
            var placeholderLibrary = APEnvironment.LibraryLoader.ResolvePlaceholderLibrary(iProjectHandle, gdApplication, stPlaceholder, null, false, APEnvironment.LibraryLoader.DefaultPlaceholderResolverTypeGuid, out stEffectiveResolution, out bIsFixed);
            return placeholderLibrary != null;
        }

        private void AddLibrariesToLibMan(IEnumerable<RequiredLibrary> requiredLibrariesToAdd, ILibManObject libManObject)
        {
            // Returning early skips the owner lookup when every requirement is already met.
            if (!requiredLibrariesToAdd.Any())
                return;

            var guidApplicationObject = DetermineApplicationObject(libManObject);

            // Loads go to the primary project's handle, whereas RemoveLibrary uses the LibMan
            // object's own project handle.
            var projectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
            foreach (var requiredLibrary in requiredLibrariesToAdd)
            {
                // Each requirement's LinkAll feeds the load parameters, combined with the flag
                // marking the call as coming from the required library provider.
                var eLoadLibraryParameters = ELoadLibraryParameters.CalledFromRequiredLibraryProvider | LibraryLoader.CreateELoadLibraryParameters(true, requiredLibrary.LinkAll);
                var requiredPlaceholderLibrary = requiredLibrary as RequiredPlaceholderLibrary;
                if (requiredPlaceholderLibrary == null)
                {
                    var requiredInterfaceLibrary = requiredLibrary as RequiredInterfaceLibrary;
                    if (requiredInterfaceLibrary != null)
                        APEnvironment.LibraryLoader.LoadLibraryInternal(requiredInterfaceLibrary.DisplayName, projectHandle, guidApplicationObject, eLoadLibraryParameters);
                }
                else
                {
                    // The placeholder is loaded first; afterwards, only if the parent device is
                    // installed and the placeholder still does not resolve, its default resolution
                    // is proposed.
                    APEnvironment.LibraryLoader.LoadPlaceholderLibraryInternal(requiredPlaceholderLibrary.Placeholder, requiredPlaceholderLibrary.DefaultResolution, projectHandle, guidApplicationObject, Guid.Empty, eLoadLibraryParameters);

                    var metaObjectStub = Common.GetParentDeviceObject(projectHandle, guidApplicationObject);
                    var isDeviceInstalled = ProjectStructureHelper.IsDeviceInstalled(metaObjectStub);
                    if (isDeviceInstalled)
                    {
                        if (!IsPlaceholderDefined(requiredPlaceholderLibrary.Placeholder, projectHandle, guidApplicationObject))
                            APEnvironment.LibraryLoader.ProposeUnboundPlaceholderResolution(projectHandle, guidApplicationObject, requiredPlaceholderLibrary.Placeholder, requiredPlaceholderLibrary.DefaultResolution);
                    }
                }
            }
        }

        public void EnsureLibrariesLoaded(IEnumerable<RequiredLibrary> requiredLibraries, ILibManObject libManObject)
        {
            // The whole list to load is built before any load starts.
            var requiredLibrariesToAdd = DetermineLibrariesToAdd(requiredLibraries, libManObject);
            AddLibrariesToLibMan(requiredLibrariesToAdd, libManObject);
        }

        public void AddLibrary(IRequiredLibrary requiredLibrary, ILibManObject libManObject)
        {
            // The explicit cast throws InvalidCastException for an IRequiredLibrary that is not a
            // RequiredLibrary.
            var requiredLibraries = new RequiredLibrary[] { (RequiredLibrary)requiredLibrary };
            var requiredLibrariesToAdd = DetermineLibrariesToAdd(requiredLibraries, libManObject);
            AddLibrariesToLibMan(requiredLibrariesToAdd, libManObject);
        }

        public void RemoveLibrary(IRequiredLibrary requiredLibrary, ILibManObject libManObject)
        {
            // Pinned requirements and other IRequiredLibrary implementations are left loaded;
            // otherwise the library is unloaded by placeholder or display name, with no version
            // check.
            if (requiredLibrary is RequiredLibrary requiredLib && !requiredLib.Pinned)
            {
                var guidApplication = DetermineApplicationObject(libManObject);
                var requiredPlaceholderLibrary = requiredLibrary as RequiredPlaceholderLibrary;
                if (requiredPlaceholderLibrary == null)
                {
                    var requiredInterfaceLibrary = requiredLibrary as RequiredInterfaceLibrary;
                    if (requiredInterfaceLibrary != null)
                        APEnvironment.LibraryLoader.UnloadSystemLibrary(requiredInterfaceLibrary.DisplayName, libManObject.MetaObject.ProjectHandle, guidApplication);
                }
                else
                {
                    APEnvironment.LibraryLoader.UnloadSystemPlaceholderLibrary(requiredPlaceholderLibrary.Placeholder, libManObject.MetaObject.ProjectHandle, guidApplication, Guid.Empty);
                }
            }
        }

        public IEnumerable<ITooOldPlaceholderResolution> CollectTooOldPlaceholderResolutions(IEnumerable<RequiredLibrary> requiredLibraries, ILibManObject libManObject)
        {
            var tooOldPlaceholderResolutions = new List<ITooOldPlaceholderResolution>();
            foreach (var requiredLibrary in requiredLibraries)
            {
                var bMatchesPlaceholder = false;
                // The inner scan stops at the first item whose placeholder matches, so each
                // requirement yields at most one report; every matched requirement is also pinned.
                for (int i = 0, x = libManObject.Count; !bMatchesPlaceholder && i < x; ++i)
                {
                    var tooOldPlaceholderResolution = CheckTooOldPlaceholderResolution(requiredLibrary, libManObject[i], libManObject, out bMatchesPlaceholder);
                    if (tooOldPlaceholderResolution != null)
                        tooOldPlaceholderResolutions.Add(tooOldPlaceholderResolution);
                }
            }

            return tooOldPlaceholderResolutions;
        }
    }
}
