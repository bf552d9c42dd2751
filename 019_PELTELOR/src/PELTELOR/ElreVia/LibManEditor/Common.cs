using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// Helpers of the library manager editor.
    /// </summary>
    internal static class Common
    {
        private const string SECTION_LIBRARYMANAGEMENT = "library-management";
        private const string SECTION_BLACKLIST = "library-blacklist";

        internal static ILibraryProfileManager LibraryProfileMgr => APEnvironment.ManagedLibraryMgr.LibraryProfileMgr;

        /// <summary>
        /// The installed library an item references (a placeholder: its effective resolution), or null.
        /// </summary>
        internal static IManagedLibrary GetReferencedLibrary(ILibManItem item, out IManagedLibraryRepository repository)
        {
            repository = null;
            IManagedLibrary library = (item as IManagedLibManItem)?.ManagedLibrary ?? (item as IPlaceholderLibManItem)?.EffectiveResolution;
            if (library != null)
                APEnvironment.ManagedLibraryMgr.FindLibrary(library.DisplayName, out repository);
            return library;
        }

        /// <summary>
        /// A library that is installed as a library project (not compiled) shows its sources.
        /// </summary>
        internal static bool IsSourceLibrary(ILibManItem item)
        {
            IManagedLibrary10 library = GetReferencedLibrary(item, out _) as IManagedLibrary10;
            return library != null && !library.IsCompiledLibrary();
        }

        /// <summary>
        /// Only a certificate of a verified library that has not expired is worth checking for trust.
        /// </summary>
        internal static bool IsCertificateWorthToCheck(IManagedLibrary9 library)
        {
            return library != null && library.Certificate != null && !library.IsCertificateExpired;
        }

        /// <summary>
        /// The certificate of the time stamp authority of a signed library has expired.
        /// </summary>
        internal static bool IsTSACertificateExpired(IManagedLibrary9 library)
        {
            return library != null && library.SupportsTimestamping && library.TSACertificate != null && library.TSACertificate.NotAfter < DateTime.Now;
        }

        internal static bool UsesUntrustedSelfSignedCertificate(IManagedLibrary library)
        {
            IManagedLibrary9 library9 = library as IManagedLibrary9;
            return library9 != null && library9.SupportsVerification && library9.IsVerified() && IsCertificateWorthToCheck(library9)
                && APEnvironment.SecurityMgr.IsUntrustedSelfSignedCertificate(library9.Certificate);
        }

        /// <summary>
        /// "Title, 1.0.0.0 (Company)" into its parts; false if it is no display name.
        /// </summary>
        internal static bool ParseDisplayName(string stDisplayName, out string stName, out ILibraryVersion version, out string stCompany)
        {
            version = null;
            stName = stCompany = null;
            return stDisplayName != null && InternalDisplayNameParser.ParseDisplayName(stDisplayName, out stName, out version, out stCompany);
        }

        /// <summary>
        /// The newest installed version of the library the display name names (same title and
        /// company), or null.
        /// </summary>
        internal static IManagedLibrary FindNewestLibrary(string stDisplayName)
        {
            if (!ParseDisplayName(stDisplayName, out string stName, out _, out string stCompany))
                return null;
            return APEnvironment.ManagedLibraryMgr.FindLibrary(stName + ", * (" + stCompany + ")", out _);
        }

        internal static string NormalizePath(string stPath)
        {
            return string.IsNullOrEmpty(stPath) ? stPath : Path.GetFullPath(stPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        internal static IMetaObjectStub GetParentDeviceObject(int nProjectHandle, Guid objectGuid)
        {
            return PELTELOR.ElreVia.LibManObject.Common.GetParentDeviceObject(nProjectHandle, objectGuid);
        }

        internal static IDeviceIdentification GetDeviceIdentification(IMetaObjectStub mos)
        {
            return PELTELOR.ElreVia.LibManObject.Common.GetDeviceIdentification(mos);
        }

        private static IEnumerable<ITargetSetting> GetLibraryManagementSettings(ITargetSettings ts, string stSection)
        {
            ITargetSection section = ts?.Sections?[SECTION_LIBRARYMANAGEMENT]?.SubSections?[stSection];
            if (section?.Settings == null)
                yield break;
            foreach (ITargetSetting setting in section.Settings)
                yield return setting;
        }

        /// <summary>
        /// The libraries ("Title, version (Company)", the version may be "*") the device description
        /// does not allow.
        /// </summary>
        internal static IList<string> GetBlacklistedLibrariesFromDeviceDescr(ITargetSettings ts)
        {
            return GetLibraryManagementSettings(ts, SECTION_BLACKLIST).Select(s => s.Value).Where(v => !string.IsNullOrEmpty(v)).ToList();
        }

        internal static bool IsLibraryBlacklistedInDeviceDescr(string stDisplayName, IList<string> blacklistedLibraries)
        {
            if (blacklistedLibraries == null || !ParseDisplayName(stDisplayName, out string stName, out ILibraryVersion version, out string stCompany))
                return false;
            foreach (string stBlacklisted in blacklistedLibraries)
            {
                if (ParseDisplayName(stBlacklisted, out string stBlName, out ILibraryVersion blVersion, out string stBlCompany)
                    && string.Equals(stName, stBlName, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(stCompany, stBlCompany, StringComparison.OrdinalIgnoreCase)
                    && (blVersion.IsNewest || blVersion.Equals(version)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The placeholder of the device description that stands for the library (same title and
        /// company), read as 020 reads it; namespace and settings server are not given by the stand-in device.
        /// </summary>
        internal static bool FindPlaceholderForLibrary(ITargetSettings ts, string stDisplayName, out string stPlaceholder, out string stNamespace, out string stSettingsServer)
        {
            stPlaceholder = stNamespace = stSettingsServer = null;
            if (!ParseDisplayName(stDisplayName, out string stName, out _, out string stCompany))
                return false;
            var resolution = new PlaceholderResolution();
            foreach (string stPlaceholderName in resolution.GetPlaceholderNames(ts))
            {
                if (ParseDisplayName(resolution.ResolvePlaceholder(ts, stPlaceholderName), out string stPhName, out _, out string stPhCompany)
                    && string.Equals(stName, stPhName, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(stCompany, stPhCompany, StringComparison.OrdinalIgnoreCase))
                {
                    stPlaceholder = stPlaceholderName;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The variables of the signature, split by kind.
        /// </summary>
        internal static void GetAllVariables(ILMPreCompileSet precompileSet, ISignature signature, Guid appGuid,
            out IList<VariableInfo> inputs, out IList<VariableInfo> inOuts, out IList<VariableInfo> outputs, out IList<VariableInfo> all)
        {
            all = (signature?.All ?? new IVariable[0]).Select(v => new VariableInfo(v)).ToList();
            inputs = all.Where(v => v.Variable.GetFlag(VarFlag.Input)).ToList();
            inOuts = all.Where(v => v.Variable.GetFlag(VarFlag.InOut)).ToList();
            outputs = all.Where(v => v.Variable.GetFlag(VarFlag.Output)).ToList();
        }

        /// <summary>
        /// Same keys, and for each key equal values.
        /// </summary>
        internal static bool EqualsDictionary<TKey, TValue>(Dictionary<TKey, TValue> left, Dictionary<TKey, TValue> right, IEqualityComparer<TValue> comparer)
        {
            if (ReferenceEquals(left, right))
                return true;
            if (left == null || right == null || left.Count != right.Count)
                return false;
            foreach (KeyValuePair<TKey, TValue> entry in left)
            {
                if (!right.TryGetValue(entry.Key, out TValue value) || !comparer.Equals(entry.Value, value))
                    return false;
            }
            return true;
        }
    }
}
