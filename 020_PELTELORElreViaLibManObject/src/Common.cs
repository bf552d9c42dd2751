/*
 * Static helpers shared by the library manager code. They cover path normalization, identifier
 * sanitizing, rules for where library manager objects may sit in the object tree, placeholder
 * library resolution, and walks up the parent chain to the nearest device or application. The two
 * resolution helpers first ask a LibraryResolutionContext for a cached answer; otherwise they call
 * the environment's library loader and store a successful result back in that context. Some values
 * are computed lazily and kept in static fields: the project's Unicode-identifier option, resolver
 * instances by GUID, and the repository-events and dongle-watcher instances. The
 * Unicode-identifier value depends on the open project, so ResetUnicodeIdentifiers has to run
 * whenever that project changes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.PlcLogicObject;
using PELTELOR.ElreVia.Compression.Checksums;

namespace PELTELOR.ElreVia.LibManObject
{
    /// <summary>
    /// Abstract and holding only static members, so it acts as a container for helpers and is never
    /// instantiated.
    /// </summary>
    internal abstract class Common
    {
        /// <summary>
        /// Backing field for the InterprocessReliableRepositoryEvents property; it stays null until
        /// that property is first read, then holds the instance returned from then on.
        /// </summary>
        private static InterprocessReliableRepositoryEvents s_interprocessReliableRepositoryEvents;
        /// <summary>
        /// Backing field for the DongleWatcher property, filled on first access in the same way.
        /// </summary>
        private static DongleWatcher s_dongleWatcher;

        public static readonly Guid GUID_PROJECTINFOOBJECT = new Guid("{11C0FC3A-9BCF-4dd8-AC38-EFB93363E521}");

        public static readonly Guid GUID_ONLINEHELPSERVICE = new Guid("{EF0330CE-5108-4f66-BA7A-100F9D4AF87D}");

        internal static readonly Version V3320 = new Version(3, 3, 2, 0);

        internal static readonly Version V3410 = new Version(3, 4, 1, 0);     // restructured DisplayName in library: "<title>, <version> (<vendor>)"

        #region public functions

        /// <summary>
        /// Makes stRepoPath absolute against stRootPath unless it already carries a drive or share
        /// root. Example: root "C:\repo" with "\libs" or "libs" gives "C:\repo\libs", while "D:\x"
        /// is returned as is after normalization.
        /// </summary>
        public static string EnsureAbsolutePath(string stRootPath, string stRepoPath)
        {
            string result;
            if (!Path.IsPathRooted(stRepoPath) || @"\".Equals(Path.GetPathRoot(stRepoPath)))
            {
                // "\libs" counts as rooted, and Path.Combine returns a rooted second argument
                // unchanged, so without trimming the leading separator the root path would be
                // dropped.
                if (stRepoPath.StartsWith(Path.DirectorySeparatorChar.ToString()))
                    stRepoPath = stRepoPath.TrimStart(Path.DirectorySeparatorChar);
                result = Path.Combine(stRootPath, stRepoPath);
            }
            else
            {
                result = stRepoPath;
            }
            // GetFullPath also resolves "." and ".." segments, e.g. "C:\repo" combined with
            // "..\libs" ends up as "C:\libs".
            return Path.GetFullPath(result);
        }

        #region UnicodeIdentifiers

        /// <summary>
        /// Null means not yet computed for the current project; otherwise it holds the cached
        /// result of the UnicodeIdentifiers getter.
        /// </summary>
        private static bool? s_bUnicodeIdentifiers;

        internal const string UNICODE_IDENTIFIERS = "UnicodeIdentifiers";
        /// <summary>
        /// Name of the project options subkey under which the UNICODE_IDENTIFIERS boolean is looked
        /// up.
        /// </summary>
        internal const string SUB_KEY_COMPILE = "{E709B08B-B6E4-4966-8EED-D793A13114C6}";

        // Set to null for recalculation in the next call of get accessor of property UnicodeIdentifiers. Thereby, the result is calculated dependend on the current project.
        // Invalidation should happen when a new project was opened or the current project might have changed (because of some other settings AE-internally assume that a project is open, even if there is a templated project)
        public static void ResetUnicodeIdentifiers()
        {
            s_bUnicodeIdentifiers = null;
        }

        #endregion

        /// <summary>
        /// Library manager objects reject child objects of every type.
        /// </summary>
        public static bool AcceptsChildObject(Type childObjectType)
        {
            return false;
        }

        /// <summary>
        /// A library manager object may be placed only at top level (null parent, counted under
        /// Guid.Empty) or below an application object, and only if that parent has no library
        /// manager object yet.
        /// </summary>
        public static bool AcceptsParentObject(int nProjectHandle, IObject parentObject)
        {
            if ((parentObject == null) || (parentObject is IApplicationObject))
                return GetLibManObjectCount(nProjectHandle, (parentObject == null) ? Guid.Empty : parentObject.MetaObject.ObjectGuid) == 0;
            else
                return false;
        }

        /// <summary>
        /// Scans every object in the project and counts those whose direct parent is
        /// parentObjectGuid and whose type implements ILibManObject. The cost grows with the size
        /// of the project, not the number of children.
        /// </summary>
        private static int GetLibManObjectCount (int nProjectHandle, Guid parentObjectGuid)
        {
            int result = 0;
            Guid[] objectGuids = APEnvironment.ObjectMgr.GetAllObjects(nProjectHandle);
            Debug.Assert(objectGuids != null);
            foreach (Guid objectGuid in objectGuids)
            {
                IMetaObjectStub metaObjectStub = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, objectGuid);
                Debug.Assert(metaObjectStub != null);
                if (metaObjectStub.ParentObjectGuid == parentObjectGuid)
                {
                    if (typeof(ILibManObject).IsAssignableFrom(metaObjectStub.ObjectType))
                        result ++;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns 0 when the library manager object has no children and is the only one under its
        /// parent. It returns 1 when there are children or the count under the parent is not
        /// exactly one. It returns -1 when the parent is neither null, a PLC logic object nor an
        /// application object.
        /// </summary>
        public static int CheckRelationships(int nProjectHandle, IObject parentObject, IObject[] childObjects)
        {
            if ((parentObject == null) || (parentObject is IPlcLogicObject) || (parentObject is IApplicationObject))
            {
                // count the Library Manager objects
                
                if (((childObjects == null) || (childObjects.Length == 0)) && (GetLibManObjectCount(nProjectHandle, (parentObject == null) ? Guid.Empty : parentObject.MetaObject.ObjectGuid) == 1))
                    return 0;   // OK
                else
                    return 1;   // only one object allowed
            }
            else
                return -1;      // object is not allowed at all
        }

        /// <summary>
        /// Prefers the sanitized DefaultNamespace when it is non-empty. Otherwise it falls back to
        /// the sanitized title, which may itself be empty. It returns string.Empty only when
        /// sanitizing the title gives null.
        /// </summary>
        public static string GetDefaultNamespace(IManagedLibrary manlib)
        {
            string result;
            // title not trimmed nor checked whether result is empty
            string stNamespace = MakeValidIdentifier(manlib.DefaultNamespace);
            string stTitle = MakeValidIdentifier(manlib.Title);
            if (stNamespace != null && stNamespace.Length > 0)
                result = stNamespace;
            else if (stTitle != null)
                result = stTitle;
            else
                result = string.Empty;
            return result;
        }

        /// <summary>
        /// Reads the compile option once and then serves the cached value until
        /// ResetUnicodeIdentifiers clears it.
        /// </summary>
        public static bool UnicodeIdentifiers
        {
            get
            {
                if (s_bUnicodeIdentifiers != null)
                    return (bool)s_bUnicodeIdentifiers;
                // Storing false before the lookup means that a missing project, a missing subkey
                // or a value that is not boolean all cache false. A value cached while no project
                // was open stays until the next reset.
                s_bUnicodeIdentifiers = false;
                IProject2 aCurrentProject = APEnvironment.Engine.Projects.PrimaryProject as IProject2;
                if (aCurrentProject != null)
                {
                    IOptionKey aOptionKey = aCurrentProject.GetProjectOptionsRootKey().OpenSubKey(SUB_KEY_COMPILE);
                    if ((aOptionKey != null) && (aOptionKey.HasValue(UNICODE_IDENTIFIERS, typeof(bool))))
                        s_bUnicodeIdentifiers = (bool)aOptionKey[UNICODE_IDENTIFIERS];
                }
                return (bool)s_bUnicodeIdentifiers;
            }
        }

        /// <summary>
        /// Delegates to the precompile utilities when they provide this capability, passing the
        /// current Unicode setting. The fallback keeps letters and digits and turns every other
        /// character into '_'.
        /// </summary>
        public static string MakeValidIdentifier(string st)
        {
            if (APEnvironment.LanguageModelUtilities.PreCompileUtils is IPreCompileUtilities9 utils)
                return utils.MakeValidIdentifier(st, UnicodeIdentifiers);

            // Alternative in case something goes very wrong, e.g. LanguageModelUtilities is not yet initialized.
            if (st == null)
                return null;
            var result = new LStringBuilder();
            foreach (char c in st)
            {
                if (char.IsLetterOrDigit(c))
                    result.Append(c);
                else
                    result.Append('_');
            }
            // A leading digit is not allowed, so an underscore is prepended, e.g. "3 phase-motor"
            // becomes "3_phase_motor" and then "_3_phase_motor".
            if (result.Length > 0 && char.IsDigit(result[0]))
                result.Insert(0, "_");
            return result.ToString();
        }

        /// <summary>
        /// Builds an id from the CRC-32 checksum of the 16 bytes of a freshly generated GUID, so
        /// each call gives a new pseudo-random value.
        /// </summary>
        public static long CreateItemId()
        {
            Crc32 hashFunction = new Crc32();
            hashFunction.Update(Guid.NewGuid().ToByteArray());
            return hashFunction.Value;
        }

        // Canonical form of an absolute path is an all-lowercase absolute path (RFC3986).
        // The current method also supports operating on relative paths.
        // (Relative path support is for use in conjunction with FENVAVEL-33337. where library dependencies were contained in the ILibManItems.)
        public static string CanonicalizePath(string stPath)
        {
            if (stPath == null)
                return null;

            if (Path.IsPathRooted(stPath))
            {
                // If the path is an absolute path then Path.GetFullPath() is OK in any case.
                return Path.GetFullPath(stPath).ToLowerInvariant();
            }
            else
            {
                // If the path is relative we need to resolve . and .. ourselves because Path.GetFullPath() would
                // default to the current working directory (that's not what we want). So we'll resolve . and .. ourselves.
                
                LList<string> dirs = new LList<string>(stPath.Split(new char[] { Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar }));
                // Walks the segments in place and steps the index back after removals. For
                // "a/./B/../c", "a" stays, "." is removed, "B" is lowered to "b", and the ".."
                // removes itself together with "b", leaving "a\c".
                for (int i = 0; i < dirs.Count; i++)
                {
                    if (dirs[i] == ".")
                    {
                        dirs.RemoveAt(i);
                        --i;
                    }
                    else if (dirs[i] == ".." && i > 0 && dirs[i - 1] != "..")
                    {
                        // Removes the ".." and the segment before it. A ".." with no name before
                        // it is kept as is.
                        dirs.RemoveAt(i);
                        dirs.RemoveAt(i - 1);
                        i -= 2;
                    }
                    else
                    {
                        dirs[i] = dirs[i].ToLowerInvariant();
                    }
                }
                // Segments are always joined with a backslash, whatever separator the input used,
                // so "X/y" yields "x\y".
                return string.Join("\\", dirs.ToArray());
            }
        }

        /// <summary>
        /// Creates the resolver for a GUID at most once and caches whatever TryCreate returned,
        /// including a null result, so later calls never try creating it again.
        /// </summary>
        internal static object GetResolver(Guid resolverGuid)
        {
            if (!s_resolvers.TryGetValue(resolverGuid, out object resolver))
            {
                resolver = APEnvironment.TryCreate(resolverGuid);
                s_resolvers[resolverGuid] = resolver;
            }
            return resolver;
        }
        
        /// <summary>
        /// Resolves a placeholder name to a concrete library. The answer comes from the context
        /// cache when it has one, otherwise from the library loader, and is then cached. The three
        /// out values describe how the result was reached and are filled on every path.
        /// </summary>
        public static string ResolvePlaceholderLibrary(ILibraryResolutionContext ctx, int nRootLibManProjectHandle, Guid rootLibManObjectGuid, string stPlaceholderName,
            string stDefaultResolution, bool bConsiderRedirection, Guid resolverGuid, out string stResolutionInfo, out bool bHasBeenRedirected, out string resultWithPreservedAsterisk)
        {
            if (ctx is LibraryResolutionContext libraryResolutionContext && libraryResolutionContext.GetResolvePlaceholderLibraryResult(nRootLibManProjectHandle, rootLibManObjectGuid,
                stPlaceholderName, stDefaultResolution, bConsiderRedirection, resolverGuid, out string resultFromCache, out stResolutionInfo, out bHasBeenRedirected, out resultWithPreservedAsterisk))
            {
                return resultFromCache;
            }

            // The loader is given the parent of the root library manager object, or Guid.Empty
            // when that object does not exist or sits at top level.
            Guid lmoGuid = Guid.Empty;
            if (APEnvironment.ObjectMgr.ExistsObject(nRootLibManProjectHandle, rootLibManObjectGuid))
            {
                IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(nRootLibManProjectHandle, rootLibManObjectGuid);
                if (mos.ParentObjectGuid != Guid.Empty)
                    lmoGuid = mos.ParentObjectGuid;
            }

            try
            {
                string result = APEnvironment.LibraryLoader.ResolvePlaceholderLibrary(nRootLibManProjectHandle, lmoGuid, stPlaceholderName,
                    stDefaultResolution, bConsiderRedirection, resolverGuid, out stResolutionInfo, out bHasBeenRedirected, out resultWithPreservedAsterisk);

                // The result is stored under the caller's original arguments, including
                // rootLibManObjectGuid rather than its parent, so the lookup at the top of the
                // method finds it next time.
                if (ctx is LibraryResolutionContext libraryResolutionContext2)
                    libraryResolutionContext2.PutResolvePlaceholderLibraryResult(nRootLibManProjectHandle, rootLibManObjectGuid, stPlaceholderName, stDefaultResolution, bConsiderRedirection, resolverGuid, result, stResolutionInfo, bHasBeenRedirected, resultWithPreservedAsterisk);

                return result;
            }
            catch
            {
                // On any exception the outputs are reset and null is returned. Nothing is cached,
                // so a later call tries the loader again.
                bHasBeenRedirected = false;
                stResolutionInfo = Strings.ResolutionInfoUnknown;
                resultWithPreservedAsterisk = null;
                return null;
            }
        }

        /// <summary>
        /// Returns the first placeholder item in the library manager whose placeholder name
        /// matches, ignoring case, and whose resolver fits. It returns null when no item qualifies.
        /// </summary>
        internal static IPlaceholderLibManItem FindPlaceholderLibraryInLibMan(int nProjectHandle, Guid lmoGuid, string stPlaceholderName, Guid resolverGuid)
        {
            IMetaObject metaObject = APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, lmoGuid);
            Debug.Assert(metaObject != null);
            ILibManObject libManObject = metaObject.Object as ILibManObject;
            Debug.Assert(libManObject != null);
            ILibManItem[] aLibs = libManObject.GetAllLibraries(false);
            Debug.Assert(aLibs != null);

            // Note: We do not bother to call CheckCancelled here, because the caller should do that already earlier

            foreach (ILibManItem lmi in aLibs)
            {
                if (lmi is IPlaceholderLibManItem)
                {
                    IPlaceholderLibManItem pLmi = (IPlaceholderLibManItem)lmi;
                    if (String.Compare(pLmi.PlaceholderName, stPlaceholderName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // An item matches when it exposes no resolver GUID, when its resolver
                        // equals the requested one, or when the caller passed Guid.Empty and the
                        // item uses GUID_PLACEHOLDERRESOLUTION.
                        if (!(pLmi is IPlaceholderLibManItem2 plmi2) || plmi2.ResolverGuid == resolverGuid || (resolverGuid == Guid.Empty && plmi2.ResolverGuid == GUID_PLACEHOLDERRESOLUTION))
                        {
                            return pLmi;
                        }
                    }
                }
            }
            return null;
        }

        private static readonly Guid GUID_PLACEHOLDERRESOLUTION = new Guid("{b303f5ce-75ff-4668-a777-7da8debb449c}");

        /// <summary>
        /// Uses the same pattern as ResolvePlaceholderLibrary: context cache first, then the
        /// library loader, with only successful answers written back to the context.
        /// </summary>
        public static bool IsDevicePlaceholder(ILibraryResolutionContext ctx, int rootLibManProjectHandle, Guid rootLibManObjectGuid, string placeholderName, Guid resolverGuid)
        {
            if (ctx is LibraryResolutionContext libraryResolutionContext && libraryResolutionContext.GetIsDevicePlaceholder(rootLibManProjectHandle, rootLibManObjectGuid, placeholderName, resolverGuid, out bool devicePlaceholder))
            {
                return devicePlaceholder;
            }

            // Exceptions give false and are not cached, unlike loader answers.
            try
            {
                bool result = APEnvironment.LibraryLoader.IsDevicePlaceholder(rootLibManProjectHandle, rootLibManObjectGuid, placeholderName, resolverGuid);

                if (ctx is LibraryResolutionContext libraryResolutionContext2)
                    libraryResolutionContext2.PutIsDevicePlaceholder(rootLibManProjectHandle, rootLibManObjectGuid, placeholderName, resolverGuid, result);

                return result;
            }
            catch
            {
                return false; // conservative fall-back
            }
        }

        // Recursively goes up the parent chain an returns the first device object encountered.
        internal static IMetaObjectStub GetParentDeviceObject(int nProjectHandle, Guid objectGuid)
        {
            // The check starts with objectGuid itself, so a device passed in is returned directly.
            // The walk ends with null once the top-level parent Guid.Empty is reached.
            while (objectGuid != Guid.Empty)
            {
                IMetaObjectStub parentMos = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, objectGuid);
                Debug.Assert(parentMos != null);
                if (typeof(IDeviceObject).IsAssignableFrom(parentMos.ObjectType))
                    return parentMos;
                objectGuid = parentMos.ParentObjectGuid;
            }
            return null;
        }

        // Recursively goes up the parent chain an returns the first application object encountered.
        internal static IMetaObjectStub GetParentApplicationObject(int nProjectHandle, Guid objectGuid)
        {
            // Like GetParentDeviceObject, this includes the starting object itself and returns
            // null when no application lies on the chain.
            while (objectGuid != Guid.Empty)
            {
                IMetaObjectStub parentMos = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, objectGuid);
                Debug.Assert(parentMos != null);
                if (typeof(IApplicationObject).IsAssignableFrom(parentMos.ObjectType))
                    return parentMos;
                objectGuid = parentMos.ParentObjectGuid;
            }
            return null;
        }

        /// <summary>
        /// Looks first for a device property on the stub, which avoids loading the object; only if
        /// there is none is the object read. It returns null for a null stub or for objects that
        /// are not devices.
        /// </summary>
        internal static IDeviceIdentification GetDeviceIdentification(IMetaObjectStub mos)
        {
            if (mos == null)
                return null;

            // Try to find device identification in properties
            foreach (IObjectProperty prop in mos.Properties)
            {
                if (prop is IDeviceProperty)
                    return ((IDeviceProperty)prop).DeviceIdentification;
            }
            // As fall back, try to read object
            IMetaObject metaObject = APEnvironment.ObjectMgr.GetObjectToRead(mos.ProjectHandle, mos.ObjectGuid);
            // IDeviceObject5 is tested before IDeviceObject, so its identification without
            // simulation takes precedence over the plain one.
            if (metaObject.Object is IDeviceObject5)
                return ((IDeviceObject5)metaObject.Object).DeviceIdentificationNoSimulation;
            if (metaObject.Object is IDeviceObject)
                return ((IDeviceObject)metaObject.Object).DeviceIdentification;

            return null;
        }

        /// <summary>
        /// True only when at least one library mapping provider is registered and the compiler
        /// version is at least 3.3.2.0.
        /// </summary>
        internal static bool TreatManagedLibManItemsAsPlaceholders
        {
            get
            {
                return APEnvironment.LibraryMappingProviders.Any() && APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 3, 2, 0);
            }
        }

        /// <summary>
        /// Cache behind GetResolver, keyed by resolver GUID.
        /// </summary>
        private static LDictionary<Guid, object> s_resolvers = new LDictionary<Guid, object>();

        #endregion

        /// <summary>
        /// Created on first access and reused from then on.
        /// </summary>
        internal static InterprocessReliableRepositoryEvents InterprocessReliableRepositoryEvents
        {
            get
            {
                if (s_interprocessReliableRepositoryEvents == null)
                {
                    s_interprocessReliableRepositoryEvents = new InterprocessReliableRepositoryEvents();
                }
                return s_interprocessReliableRepositoryEvents;
            }
        }


        internal static DongleWatcher DongleWatcher
        {
            get
            {
                if (s_dongleWatcher == null)
                {
                    s_dongleWatcher = new DongleWatcher();
                }
                return s_dongleWatcher;
            }
        }

        /// <summary>
        /// Falls back to DocumentationProvider.DEFAULT_CULTURE when no help service supporting
        /// IOnlineHelpService2 exists. If the service has no active culture, the UI thread
        /// culture's two-letter code is used, e.g. "de" for de-DE. Otherwise the active culture's
        /// full name is used.
        /// </summary>
        public static string CulturePath
        {
            get
            {
                string culturePath = DocumentationProvider.DEFAULT_CULTURE;
                IOnlineHelpService2 service = CreateOnlineHelpService() as IOnlineHelpService2;
                if (service != null)
                {
                    if (service.ActiveCulture == null)
                    {
                        culturePath = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                        // Chinese is mapped to "zh-chs" rather than the bare two-letter code.
                        if (culturePath == "zh") culturePath = "zh-chs";
                    }
                    else
                        culturePath = service.ActiveCulture.Name;
                }
                return culturePath;
            }
        }

        /// <summary>
        /// Uses GUID_ONLINEHELPSERVICE unless the OEM customization supplies a different service
        /// GUID under Frame/OnlineHelpService.
        /// </summary>
        internal static IOnlineHelpService CreateOnlineHelpService()
        {
            Guid serviceGuid = Common.GUID_ONLINEHELPSERVICE;

            if (APEnvironment.Engine.OEMCustomization.HasValue("Frame", "OnlineHelpService"))
                serviceGuid = (Guid)APEnvironment.Engine.OEMCustomization.GetValue("Frame", "OnlineHelpService");

            return APEnvironment.CreateOnlineHelpService(serviceGuid);
        }

        /// <summary>
        /// True only when the OEM customization defines this LibManObject entry and its value is
        /// true; a missing entry gives false.
        /// </summary>
        internal static bool UnconditionalFixOfFENVAVEL39236()
        {
            return APEnvironment.Engine.OEMCustomization.HasValue("LibManObject", "UnconditionalFixOfFENVAVEL39236") && APEnvironment.Engine.OEMCustomization.GetBoolValue("LibManObject", "UnconditionalFixOfFENVAVEL39236");
        }

        /// <summary>
        /// Runs lazily, so nothing is parsed until the sequence is enumerated. Entries that fail to
        /// parse are skipped silently, e.g. "101, 7,abc" yields 101 and 7. Null or empty input
        /// yields an empty sequence.
        /// </summary>
        internal static IEnumerable<uint> ParseFirmCodes(string stFirmCodes)
        {
            if (!String.IsNullOrEmpty(stFirmCodes))
            {
                string[] firmCodes = stFirmCodes.Split(',');
                foreach (var v in firmCodes)
                {
                    if (uint.TryParse(v, out uint firmCode))
                    {
                        yield return firmCode;
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to the language model manager using the stub's project handle and object GUID.
        /// </summary>
        public static bool IsExcludedFromBuild(IMetaObjectStub mos)
        {
            return APEnvironment.LanguageModelMgr.IsExcludedFromBuild(mos.ProjectHandle, mos.ObjectGuid);
        }

        /// <summary>
        /// True if the current project has a file extension of a library project.
        /// </summary>
        internal static bool IsLibraryProject(IProject project)
        {
            if (project == null)
                return false;
            // GetExtension gives null only for a null path and an empty string when there is no
            // extension; both yield false.
            string extension = Path.GetExtension(project.Path);
            if (extension == null)
                return false;
            return extension.Equals(".library", StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
