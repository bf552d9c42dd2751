/*
 * Describes an installed or in-memory library and answers questions about its metadata,
 * dependencies, licensing and signature state, reading each piece lazily and caching it. Most
 * metadata comes from a "projectinfo" archive and a "dependencies" text file in the folder that
 * holds the library path. Signature answers come from one cached SignatureVerificationInfo, built
 * by opening compiled libraries as signed zip archives and checking their certificates through the
 * security manager when one is present. VirtualManagedLibrary builds the same view from a project
 * source already in memory by presetting the cached fields, so neither file is read. The remaining
 * small types carry consistency-check messages, install operations, placeholder objects and a
 * display-name comparison.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Security;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.PlcLogicObject;

using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.ProjectInfoObject;
using PELTELOR.ElreVia.ProjectLanguageModelProvider;
using PELTELOR.ElreVia.Compression;
using PELTELOR.ElreVia.ApplicationObject;

namespace PELTELOR.ElreVia.LibManObject
{
    /// <summary>
    /// Exposes the library through lazily filled fields. A getter reads the project info or a file
    /// only while its field is still null, so values supplied through the constructor or Update are
    /// never re-read.
    /// </summary>
    [DebuggerDisplay("{_stDisplayName}")]
    [SuppressMessage("Major Code Smell", "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)", Justification = "Already existing interface requires a lot of class references. For compatibility reasons, a rework is impossible.")]
    public class ManagedLibrary : IManagedLibrary10
    {
        #region constructors

        /// <summary>
        /// Leaves Path null; used by subclasses that set Path themselves after gathering their
        /// data.
        /// </summary>
        public ManagedLibrary()
        {
        }

        public ManagedLibrary(string stPath)
        {
            // A null path is rejected here because every lazy getter combines the directory of
            // Path with a file name.
            if (stPath == null)
            {
                throw new ArgumentNullException(nameof(stPath));
            }
            Path = stPath;
        }

        /// <summary>
        /// Presets the metadata fields so the matching getters return these values without loading
        /// project info. DisplayName is still built on first access from them.
        /// </summary>
        public ManagedLibrary(string stPath, string stTitle, Version version, string stCompany, string stDefaultNamespace, Guid[] categoryIds, ILibraryLicenseInfo requiredLicenseInfo)
            : this(stPath)
        {
            _stTitle = stTitle;
            _version = version;
            _stCompany = stCompany;
            _stDefaultNamespace = stDefaultNamespace;
            _categoryIds = categoryIds;
            _requiredLicenseInfo = requiredLicenseInfo;
        }
        #endregion

        #region Update

        /// <summary>
        /// Copies every cached value from another instance, including the protected project info
        /// and dependencies, so this object then answers as the other one would. Incomplete and the
        /// cached verification state are not copied.
        /// </summary>
        internal void Update(ManagedLibrary other)
        {
            _stTitle = other._stTitle;
            _version = other._version;
            _stCompany = other._stCompany;
            _stDefaultNamespace = other._stDefaultNamespace;
            _stDisplayName = other._stDisplayName;
            _categoryIds = other._categoryIds;
            _projectInfo = other._projectInfo;
            _dependencies = other._dependencies;
            _signatureVerificationInfo = other._signatureVerificationInfo;
            _requiredLicenseInfo = other._requiredLicenseInfo;

            Path = other.Path;
        }

        #endregion

        #region IManagedLibrary

        public string Path { get; protected set; }

        public string DisplayName
        {
            get
            {
                if (_stDisplayName == null)
                {
                    string stCompany = Company;
                    if (stCompany == null || stCompany.Trim().Length == 0)
                    {
                        _stDisplayName = string.Format("{0}, {1}", Title, Version);
                    }
                    else
                    {
                        _stDisplayName = string.Format("{0}, {1} ({2})", Title, Version, stCompany);
                    }
                }
                return _stDisplayName;
            }
        }

        /// <summary>
        /// Loads the "projectinfo" file beside Path with the environment's binary archive reader
        /// and caches the loaded object. Any exception from opening or loading propagates after the
        /// stream is closed, and the field stays null, so the next access tries again.
        /// </summary>
        public IProjectInfoObject ProjectInfo
        {
            get
            {
                if (_projectInfo == null)
                {
                    string stPi = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Path), PROJECTINFO_FILENAME);
                    AuthFileStream reader = null;
                    try
                    {
                        reader = (AuthFileStream)AuthFile.OpenRead(stPi);

                        IArchiveReader serializer = APEnvironment.CreateBinaryArchiveReader();
                        System.Diagnostics.Debug.Assert(serializer != null);
                        serializer.Initialize(reader);

                        _projectInfo = (IProjectInfoObject)serializer.Load();
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            // Closed in finally so a failed Load doesn't leave the file open.
                            reader.Close();
                        }
                    }
                }
                return _projectInfo;
            }
        }

        public string Company
        {
            get
            {
                // The value is cached only when it is non-null; a missing entry is looked up again
                // on every access.
                if (_stCompany == null)
                {
                    _stCompany = (string)ProjectInfo.GetValue("Company");
                }
                return _stCompany;
            }
        }

        public string Title
        {
            get
            {
                if (_stTitle == null)
                {
                    _stTitle = (string)ProjectInfo.GetValue("Title");
                }
                return _stTitle;
            }
        }

        public Version Version
        {
            get
            {
                if (_version == null)
                {
                    // The stored value must implement IVersion; it is converted to System.Version
                    // once and cached.
                    _version = ((IVersion)ProjectInfo.GetValue("Version")).ToVersion();
                }
                return _version;
            }
        }

        public string DefaultNamespace
        {
            get
            {
                if (_stDefaultNamespace == null)
                {
                    _stDefaultNamespace = (string)ProjectInfo.GetValue("DefaultNamespace");
                }

                // An empty namespace stored in the project info is kept in the field but reported
                // as null, so callers see no namespace rather than "".
                return _stDefaultNamespace != string.Empty
                    ? _stDefaultNamespace
                    : null;
            }
        }

        /// <summary>
        /// Returns the target constraint. Null if unconstrained.
        /// </summary>
        /// <remarks>Is always null since the build-in target constraint concept was never completely implemented.</remarks>
        public IManagedLibraryTargetConstraint TargetConstraint => null;

        /// <summary>
        /// Reads the "dependencies" file beside Path and treats each line as one entry, blank lines
        /// included; an empty file gives an empty array. Any exception from opening or reading
        /// propagates, and the result is cached only after a full read.
        /// </summary>
        public string[] Dependencies
        {
            get
            {
                if (_dependencies == null)
                {
                    using (AuthFileStream stream = AuthFile.OpenRead(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Path), DEPENDENCIES_FILENAME)))
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        LList<string> list = new LList<string>();
                        string stLibrary;
                        while ((stLibrary = reader.ReadLine()) != null)
                        {
                            list.Add(stLibrary);
                        }

                        _dependencies = list.ToArray();
                    }
                }
                return _dependencies;
            }
        }

        public Guid[] CategoryIds
        {
            get
            {
                // Cast directly to Guid[], so the project info entry must hold that exact array
                // type.
                if (_categoryIds == null)
                {
                    _categoryIds = (Guid[])ProjectInfo.GetValue("LibraryCategoryIds");
                }

                return _categoryIds;
            }
        }

        #endregion

        #region AssertValidInstallation

        /// <summary>
        /// Checks a library folder in two steps: the dependencies file must exist, then the project
        /// info must load. The file check comes first, so a folder missing both reports the
        /// FileNotFoundException with the dependencies path.
        /// </summary>
        internal void AssertValidInstallation()
        {
            string stDependenciesPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Path), DEPENDENCIES_FILENAME);
            if (!AuthFile.Exists(stDependenciesPath))
            {
                throw new FileNotFoundException("Missing file in the library repository", stDependenciesPath);
            }

            // Any failure while loading project info, and a null result, are both reported as the
            // same ManagedLibraryNoProjectInfoException; the original exception is not kept.
            try
            {
                if (ProjectInfo == null)
                {
                    throw new ManagedLibraryNoProjectInfoException();
                }
            }
            catch
            {
                throw new ManagedLibraryNoProjectInfoException();
            }
        }

        #endregion

        #region License

        /// <summary>
        /// True only when RequiredLicenseInfo is an ICodeMeterLibraryLicenseInfo; an OEM license
        /// info makes this false.
        /// </summary>
        public bool LicenseRequired
        {
            get
            {
                return GetRequiredLicenseInfo(out _, out _);
            }
        }

        /// <summary>
        /// On false all outputs are set to their empty values (0 and null), so callers can read
        /// them without checking the result first.
        /// </summary>
        public bool GetRequiredLicenseInfo(out uint firmCode, out uint productCode, out string activationUrl, out string activationMail)
        {
            if (RequiredLicenseInfo is ICodeMeterLibraryLicenseInfo cmInfo)
            {
                firmCode = cmInfo.FirmCode;
                productCode = cmInfo.ProductCode;
                activationUrl = cmInfo.ActivationUrl;
                activationMail = cmInfo.ActivationMail;
                return true;
            }

            firmCode = 0;
            productCode = 0;
            activationUrl = null;
            activationMail = null;
            return false;
        }

        public bool GetRequiredLicenseInfo(out uint firmCode, out uint productCode)
        {
            return GetRequiredLicenseInfo(out firmCode, out productCode, out _, out _);
        }

        public bool CheckLicense()
        {
            // Returns false without any check when no ICodeMeterLibraryLicenseInfo is required,
            // including the OEM case.
            return RequiredLicenseInfo is ICodeMeterLibraryLicenseInfo cmInfo && cmInfo.CheckLicense();
        }

        /// <summary>
        /// True when the archive supports signature verification or when the project info service
        /// reports signing as active for this library's project info. Reading the second part may
        /// load project info.
        /// </summary>
        public bool SupportsVerification => GetSignatureVerificationInfo().SupportsVerification || APEnvironment.ProjectInfoServices.GetActivateSigning(ProjectInfo, out _);

        public string PublicKeyToken()
        {
            return GetSignatureVerificationInfo().PublicKeyToken;
        }

        /// <summary>
        /// A library whose strong-name check succeeded still reports false here unless
        /// SupportsVerification is true.
        /// </summary>
        public bool IsVerified()
        {
            return SupportsVerification && GetSignatureVerificationInfo().IsVerified;
        }

        public X509Certificate2 Certificate
        {
            get
            {
                return GetSignatureVerificationInfo().Certificate;
            }
        }

        public IEnumerable<X509Certificate2> AdditionalCertificates
        {
            get
            {
                return GetSignatureVerificationInfo().AdditionalCertificates;
            }
        }

        /// <summary>
        /// Built once per instance until InvalidateSignatureInfo clears it. Only compiled library
        /// paths are opened as zip archives; every other path gets an info with no verification
        /// support.
        /// </summary>
        private SignatureVerificationInfo GetSignatureVerificationInfo()
        {
            if (_signatureVerificationInfo == null)
            {
                if (ProjectStructureHelper.IsCompiledLibrary(Path))
                {
                    try
                    {
                        using (AuthFileStream afs = AuthFile.OpenRead(Path))
                        {
                            AuthZipArchive zipArchive = ManagedLibraryManager.CreateAuthZipArchiveToRead(afs);
                            // The zip archive is created and consumed while the file stream is
                            // open, because the info constructor reads certificates and state from
                            // it.
                            _signatureVerificationInfo = new SignatureVerificationInfo(zipArchive, Path);
                        }
                    }
                    catch (ArchiveSignatureVerificationException)
                    {
#pragma warning disable S1144 // a warning is raised, but the finding is invalid: The prop needs to be set!
                        // A signature verification failure is remembered as "verification
                        // supported but not verified", so the library is reported as unverified
                        // rather than unsigned.
                        _signatureVerificationInfo = new SignatureVerificationInfo(true);
#pragma warning restore S1144 // Unused private types or members should be removed
                    }
                    catch
                    {
#pragma warning disable S1144 // a warning is raised, but the finding is invalid: The prop needs to be set!
                        // Any other failure while opening or reading the archive leaves the info
                        // empty, which reports no verification support and not verified.
                        _signatureVerificationInfo = new SignatureVerificationInfo();
#pragma warning restore S1144 // Unused private types or members should be removed
                    }
                }
                else
                {
#pragma warning disable S1144 // a warning is raised, but the finding is invalid: The prop needs to be set!
                    _signatureVerificationInfo = new SignatureVerificationInfo();
#pragma warning restore S1144 // Unused private types or members should be removed
                }
            }
            return _signatureVerificationInfo;
        }

        /// <summary>
        /// Forces the next signature query to reopen and re-check the archive, for example after
        /// certificates change.
        /// </summary>
        internal void InvalidateSignatureInfo()
        {
            _signatureVerificationInfo = null;
        }

        /// <summary>
        /// Chooses the license kind from the project info flags in order: a license info holding
        /// the firm and product codes when "ActivateDongleLicensing" is true and both codes exist,
        /// else an OEM license info when "ActivateOEMLicensing" is true, else an empty one.
        /// </summary>
        public ILibraryLicenseInfo RequiredLicenseInfo
        {
            get
            {
                if (_requiredLicenseInfo == null)
                {
                    bool bUseDongle = ProjectInfo.ContainsValue("ActivateDongleLicensing") && (bool)ProjectInfo.GetValue("ActivateDongleLicensing");
                    bool bUseOem = ProjectInfo.ContainsValue("ActivateOEMLicensing") && (bool)ProjectInfo.GetValue("ActivateOEMLicensing");
                    if (bUseDongle)
                    {
                        // The stored codes are unboxed as int before the conversion to uint, so a
                        // value boxed as any other type throws InvalidCastException.
                        uint? nFirmCode = ProjectInfo.ContainsValue("FirmCode") ? (uint?)(uint)(int)ProjectInfo.GetValue("FirmCode") : null;
                        uint? nProductCode = ProjectInfo.ContainsValue("ProductCode") ? (uint?)(uint)(int)ProjectInfo.GetValue("ProductCode") : null;
                        string stActivationUrl = ProjectInfo.ContainsValue("ActivationUrl") ? ProjectInfo.GetValue("ActivationUrl").ToString() : null;
                        string stActivationMail = ProjectInfo.ContainsValue("ActivationMail") ? ProjectInfo.GetValue("ActivationMail").ToString() : null;
                        IEnumerable<uint> alternativeFirmCodes = ProjectInfo.ContainsValue("AlternativeFirmCodes") ? Common.ParseFirmCodes(ProjectInfo.GetValue("AlternativeFirmCodes").ToString()) : null;
                        // With the dongle flag set but a code missing, control falls through to
                        // the OEM or empty case below.
                        if (nFirmCode != null && nProductCode != null)
                        {
                            _requiredLicenseInfo = new CodeMeterLibraryLicenseInfo(_stDisplayName, (uint)nFirmCode, (uint)nProductCode, stActivationUrl, stActivationMail, alternativeFirmCodes);
                            return _requiredLicenseInfo;
                        }
                    }
                    if (bUseOem)
                    {
                        _requiredLicenseInfo = new OEMLibraryLicenseInfo(_stDisplayName);
                    }
                    else
                    {
                        _requiredLicenseInfo = new EmptyLibraryLicenseInfo(_stDisplayName);
                    }
                }
                // The empty license info is cached so the project info is read only once, but it
                // is reported as null so callers see "no license required".
                if (_requiredLicenseInfo is EmptyLibraryLicenseInfo)
                {
                    return null;
                }

                return _requiredLicenseInfo;
            }
        }

        /// <summary>
        /// Reads one flag bit of the shared verification info, so the result follows
        /// SetCertificateExpired and DetermineVerification alike.
        /// </summary>
        public bool IsCertificateExpired
        {
            get
            {
                SignatureVerificationInfo sig = GetSignatureVerificationInfo();
                return (sig.SignedLibraryVerificationState & EAuthZipArchiveVerificationState.CertificateExpired) == EAuthZipArchiveVerificationState.CertificateExpired;
            }
        }


        /// <summary>
        /// Sets or clears only the CertificateExpired bit, leaving the other state bits alone. The
        /// change lives in the cached verification info and is gone once InvalidateSignatureInfo
        /// causes it to be rebuilt.
        /// </summary>
        public void SetCertificateExpired(bool bValue)
        {
            SignatureVerificationInfo sig = GetSignatureVerificationInfo();
            if (bValue)
            {
                sig.SignedLibraryVerificationState |= EAuthZipArchiveVerificationState.CertificateExpired;
            }
            else
            {
                sig.SignedLibraryVerificationState &= ~EAuthZipArchiveVerificationState.CertificateExpired;
            }
        }


        public bool SupportsTimestamping
        {
            get
            {
                return GetSignatureVerificationInfo().SupportsTimestamping;
            }
        }

        public DateTime Timestamp
        {
            get
            {
                return GetSignatureVerificationInfo().Timestamp;
            }
        }

        public X509Certificate2 TSACertificate
        {
            get
            {
                return GetSignatureVerificationInfo().TSACertificate;
            }
        }

        /// <summary>
        /// Both file names are resolved against the directory that contains Path, not against Path
        /// itself.
        /// </summary>
        public static readonly string PROJECTINFO_FILENAME = "projectinfo";

        public static readonly string DEPENDENCIES_FILENAME = "dependencies";

        public bool Incomplete { get; internal set; }

        /// <summary>
        /// Uses a separate flag for the cache because 0, no state bits set, is a valid result and
        /// can't mark "not yet computed".
        /// </summary>
        public ESignedLibraryVerificationStates VerificationState
        {
            get
            {
                if (!_bVerificationStateDetermined)
                {
                    _eVerificationState = GetSignatureVerificationInfo().GetSignedLibraryVerificationStates();
                    _bVerificationStateDetermined = true;
                }
                return _eVerificationState;
            }
        }

        /// <summary>
        /// True only when every bit of eStateToCheck is set; for example CertificateExpired |
        /// CertificateInvalid needs both. Passing 0 always returns true.
        /// </summary>
        public bool HasVerificationState(ESignedLibraryVerificationStates eStateToCheck)
        {
            return eStateToCheck == (VerificationState & eStateToCheck);
        }

        public bool IsCompiledLibrary()
        {
            return ManagedLibraryManager.StaticIsCompiledLibraryPath(Path);
        }

        #endregion

        #region nonpublic properties

        #region VerificationMembers

        private SignatureVerificationInfo _signatureVerificationInfo;

        private ILibraryLicenseInfo _requiredLicenseInfo;

        private bool _bVerificationStateDetermined;

        private ESignedLibraryVerificationStates _eVerificationState;

        #endregion

        #endregion


        #region nonpublic fields

        private string _stTitle;
        private Version _version;
        private string _stCompany;
        private string _stDefaultNamespace;
        private string _stDisplayName;
        private Guid[] _categoryIds;

        #endregion


        #region protected members

        /// <summary>
        /// Protected so a subclass can fill these caches directly and skip reading the library
        /// files.
        /// </summary>
        protected IProjectInfoObject _projectInfo;
        protected string[] _dependencies;

        #endregion
    }

    /// <summary>
    /// Represents a library held as a project source instead of files. It gets a temporary path and
    /// presets project info and dependencies from the source's root objects.
    /// </summary>
    public class VirtualManagedLibrary : ManagedLibrary, IVirtualManagedLibrary
    {
        #region constructor

        public VirtualManagedLibrary(IProjectSource source)
        {
            ILibManObject libManObject = null;
            IProjectInfoObject infoObject = null;
            // Scans the root objects for the first library-manager object and the project info
            // object, stopping as soon as both are found.
            foreach (IProjectSourceNode node in source.RootObjects)
            {
                if (typeof(ILibManObject).IsAssignableFrom(node.ObjectType))
                {
                    libManObject = node.GetObject() as ILibManObject;
                }
                else if (typeof(IProjectInfoObject).IsAssignableFrom(node.ObjectType))
                {
                    infoObject = node.GetObject() as IProjectInfoObject;
                }
                if (libManObject != null && infoObject != null)
                {
                    break;
                }
            }
            Debug.Assert(libManObject != null && infoObject != null);
            // Both objects are required; a source missing either is rejected with
            // ArgumentNullException, and the Debug.Assert above flags it in debug builds.
            if (libManObject == null || infoObject == null)
            {
                throw new ArgumentNullException();
            }
            string stTitle = infoObject.GetValue("Title") as string;
            string stCompany = infoObject.GetValue("Company") as string;
            string stVersion = infoObject.GetValue("Version").ToString();
            // The company is always appended in parentheses here, even when empty, unlike the
            // DisplayName property. Only this string feeds the GUID below.
            string stDisplayName = stTitle + ", " + stVersion + " (" + stCompany + ")";
            // A version-5, name-based GUID gives the same value for the same title, version and
            // company, so the same library maps to the same temporary folder name each time.
            Guid uuid = GuidHelper.CreateNameBasedGuid(s_VirtualLibNamespace, stDisplayName, GuidHelper.UUIDVersion.Version5);
            // Each path part is passed through MakeValidIdentifier so the title, version and
            // company give valid folder names; the file name is always "Temp.library".
            Path = System.IO.Path.Combine(APEnvironment.Engine.TemporaryFileService.GetTempFolder(uuid.ToString()),
                Common.MakeValidIdentifier(stTitle), Common.MakeValidIdentifier(stVersion), Common.MakeValidIdentifier(stCompany), "Temp.library");
            List<string> dependencies = new List<string>();
            // The dependency list takes the name of each item in the library-manager object, in
            // enumeration order.
            foreach (ILibManItem item in libManObject)
            {
                dependencies.Add(item.Name);
            }

            _projectInfo = infoObject;
            _dependencies = dependencies.ToArray();
            ProjectSource = source;
        }
        #endregion

        private IProjectSource ProjectSource { get; }

        /// <summary>
        /// Creates a read-only library project from the stored source, split from Path into
        /// directory and file name. Each call asks the engine for a new project.
        /// </summary>
        public IProject GetProject()
        {
            return ((IProjects5)APEnvironment.Engine.Projects).CreateProject(System.IO.Path.GetDirectoryName(Path), System.IO.Path.GetFileName(Path),
                APEnvironment.ProfileName, APEnvironment.Profile, ProjectSource, new Guid[]
                {
                   ProjectAttributes.Library, ProjectAttributes.ProvidesLanguageModel,
                    ProjectAttributes.ReadOnly
                });
        }

        /// <summary>
        /// Fixed namespace for the name-based GUID; changing it would move every virtual library to
        /// a different temporary folder.
        /// </summary>
        private static readonly Guid s_VirtualLibNamespace = new Guid("{D4C62C06-4645-45A1-AA71-46732FC7CFF9}");

    }

    /// <summary>
    /// Internal helper class that stores the state of all possible verification tasks and determines from this
    /// the final state of the verification.
    /// </summary>
    internal class SignatureVerificationInfo
    {
        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="zipArchive">AuthZipArchive that was just extracted.</param>
        /// <param name="stPath">Path of the file to be verified.</param>
        public SignatureVerificationInfo(AuthZipArchive zipArchive, string stPath)
        {
            // Signed archives take the certificate route below; archives without that support fall
            // back to the strong-name check and its public key token.
            if (zipArchive.SupportsVerification)
            {
                SupportsVerification = zipArchive.SupportsVerification;

                Certificate = zipArchive.Certificate;
                TSACertificate = zipArchive.TSACertificate;
                Timestamp = zipArchive.Timestamp;
                AdditionalCertificates = zipArchive.AdditionalCertificates;

                AuthZipArchiveVerificationState staltus = zipArchive.VerificationState;
                // The timestamping flag is set only when the archive's own verification recorded
                // the OnlineAccessFailed bit.
                if (staltus != null && (staltus.State & EAuthZipArchiveVerificationState.OnlineAccessFailed) != 0)
                {
                    SupportsTimestamping = true;
                }

                // The collection holds only the signing certificate, which DetermineVerification
                // reads as certs[0].
                X509Certificate2Collection certs = new X509Certificate2Collection(zipArchive.Certificate);

                DetermineVerification(zipArchive, certs);
            }
            else
            {
                string stPublicKeyToken;
                bool bStrongNameVerification;
                StrongName.GetInfo(zipArchive, out stPublicKeyToken, out bStrongNameVerification);

                PublicKeyToken = stPublicKeyToken;
                // A successful strong-name check with no public key token still counts as not
                // verified.
                IsVerified = bStrongNameVerification && !string.IsNullOrEmpty(PublicKeyToken);
            }
        }

        /// <summary>
        /// Passing false gives the same empty info as the parameterless constructor.
        /// </summary>
        public SignatureVerificationInfo(bool bVerificationError)
        {
            if (bVerificationError)
            {
                SupportsVerification = true;

                IsVerified = false;
            }
        }

        public SignatureVerificationInfo()
        {
        }

        #endregion

        #region internal members

        /// <summary>
        /// Determines if the file will have a defined verification.
        /// </summary>
        internal bool SupportsVerification { get; }

        /// <summary>
        /// Returns true if the library is signed OR either of the two verficiation checks completed successfully.
        /// </summary>
        internal bool IsVerified { get; private set; }

        /// <summary>
        /// Starts at no bits set and is filled by DetermineVerification and SetCertificateExpired;
        /// GetSignedLibraryVerificationStates reads it.
        /// </summary>
        internal EAuthZipArchiveVerificationState SignedLibraryVerificationState { get; set; }

        /// <summary>
        /// Determines whether the signing certificate is expired.
        /// </summary>
        private bool IsExpired => (SignedLibraryVerificationState & EAuthZipArchiveVerificationState.CertificateExpired) == EAuthZipArchiveVerificationState.CertificateExpired;

        /// <summary>
        /// Only these three archive flags have a library-level counterpart; any other bit, such as
        /// ExpectedOfflineException, is dropped during conversion.
        /// </summary>
        private static readonly Dictionary<EAuthZipArchiveVerificationState, ESignedLibraryVerificationStates> s_htMappings = new Dictionary<EAuthZipArchiveVerificationState, ESignedLibraryVerificationStates>()
        {
            { EAuthZipArchiveVerificationState.CertificateExpired, ESignedLibraryVerificationStates.CertificateExpired },
            { EAuthZipArchiveVerificationState.CertificateDoesNotMatch, ESignedLibraryVerificationStates.CertificateDoesNotMatch },
            { EAuthZipArchiveVerificationState.CertificateInvalid, ESignedLibraryVerificationStates.CertificateInvalid }
        };

        /// <summary>
        /// Determines the name of the public key token used in the StrongName verification.
        /// </summary>
        internal string PublicKeyToken { get; }

        /// <summary>
        /// The certificate that the archive was signed with.
        /// </summary>
        internal X509Certificate2 Certificate { get; }

        /// <summary>
        /// Determines if the verification process supports TSA timestamping.
        /// </summary>
        internal bool SupportsTimestamping { get; }

        /// <summary>
        /// The certificate that sign the timestamp
        /// </summary> 
        internal X509Certificate2 TSACertificate { get; }

        /// Additional required cerificates (e.g. SubCA).
        internal IReadOnlyList<X509Certificate2> AdditionalCertificates { get; }

        /// <summary>
        /// The date and time the timestamp was signed.
        /// </summary>
        internal DateTime Timestamp { get; } = DateTime.MinValue;

        #endregion

        #region private members
        /// <summary>
        /// Decides IsVerified in order. With no internet connection it records
        /// ExpectedOfflineException and uses the archive's own result; with no security manager it
        /// uses that result too. Otherwise it first validates the certificates, and any exception
        /// from that or later steps makes the library unverified.
        /// </summary>
        private void DetermineVerification(AuthZipArchive zipArchive, X509Certificate2Collection certs)
        {

            if (InternetConnectivityChecker.IsInternetConnectionAvailable() == false)
            {
                SignedLibraryVerificationState |= EAuthZipArchiveVerificationState.ExpectedOfflineException;
                IsVerified = zipArchive.IsVerified;
                return;
            }

            if (APEnvironment.SecurityMgrOrNull == null)
            {
                IsVerified = zipArchive.IsVerified;
                return;
            }

            try
            {              
                // The certificates are checked for library verification as of the signing
                // certificate's NotAfter date, not the current time.
                APEnvironment.SecurityMgrOrNull.X509CertificateProvider.ValidateCertificates(Core.Security.X509UseCase.LibraryVerification, certs, certs[0].NotAfter);
                IsVerified = zipArchive.IsVerified;
                if (IsVerified)
                {
                    // Replaces the state, so bits set before this point are overwritten by the
                    // archive's state.
                    SignedLibraryVerificationState = zipArchive.VerificationState.State;

                    // Only when the archive isn't already marked expired and timestamping applies:
                    // if the timestamp certificate is an untrusted self-signed one, the signing
                    // certificate's validity window is checked against the local time.
                    if ((IsExpired == false) && SupportsTimestamping && APEnvironment.SecurityMgrOrNull != null)
                    {
                        bool isTSACertificateUntrustedSelfSigned = APEnvironment.SecurityMgrOrNull.IsUntrustedSelfSignedCertificate(zipArchive.TSACertificate);
                        if (isTSACertificateUntrustedSelfSigned)
                        {
                            if (System.DateTime.Now < Certificate.NotBefore || System.DateTime.Now > Certificate.NotAfter)
							{								
                                // A current time outside that window marks the signing certificate
                                // as expired, which IsCertificateExpired and VerificationState
                                // then report.
                                SignedLibraryVerificationState |= EAuthZipArchiveVerificationState.CertificateExpired;
                            }
                        }
                    }
                }
            }
            catch
            {
                IsVerified = false;
            }
        }


        /// <summary>
        /// ManagedLibrary requires ESignedLibraryVerificationStates but AuthZipArchive returns an 
        /// EAuthZipArchiveVerificationState.
        /// </summary>
        internal ESignedLibraryVerificationStates GetSignedLibraryVerificationStates()
        {
            // Collects the mapped library flag for each archive flag that is set. For example,
            // archive state CertificateExpired | OnlineAccessFailed gives only CertificateExpired,
            // and an offline-only state gives no flags.
            ESignedLibraryVerificationStates eState = 0;
            foreach (KeyValuePair<EAuthZipArchiveVerificationState, ESignedLibraryVerificationStates> pair in s_htMappings)
            {
                if ((pair.Key & SignedLibraryVerificationState) != EAuthZipArchiveVerificationState.None)
                {
                    eState |= pair.Value;
                }
            }

            return eState;
        }
        #endregion
    }

    /// <summary>
    /// Holds an overall consistency result plus any messages added at creation or later through
    /// AddMessage.
    /// </summary>
    public class ConsistencyCheckResult
    {
        internal ConsistencyCheckResult(EConsistencyResult eConsistencyResult)
        {
            Result = eConsistencyResult;
            _lstMessages = new LList<MessageProvider>();
        }

        /// <summary>
        /// Chains to the first constructor so the message list exists before the given messages are
        /// appended.
        /// </summary>
        internal ConsistencyCheckResult(EConsistencyResult eConsistencyResult, IEnumerable<MessageProvider> messages) : this(eConsistencyResult)
        {
            _lstMessages.AddRange(messages);
        }

        internal EConsistencyResult Result { get; private set; }

        /// <summary>
        /// Exposes the live list, so messages added later appear to earlier enumerations.
        /// </summary>
        internal IEnumerable<MessageProvider> Messages => _lstMessages;

        internal void AddMessage(MessageProvider mp)
        {
            _lstMessages.Add(mp);
        }

        private readonly LList<MessageProvider> _lstMessages;
    }

    /// <summary>
    /// Pairs a message text with an optional path; Path stays null when only the message is given.
    /// </summary>
    [DebuggerDisplay("{Message}")]
    internal class MessageProvider
    { 
        internal MessageProvider(string stMessage)
        {
            Message = stMessage;
        }

        internal MessageProvider(string stMessage, string stPath) : this(stMessage)
        {
            Path = stPath;
        }

        internal string Message { get; private set; }

        internal string Path { get; private set; }
    }
    
    /// <summary>
    /// Couples a library with a flag that tells whether its operation is an installation. The two
    /// values are fixed at construction.
    /// </summary>
    internal class CompoundOperationItem
    {
        internal CompoundOperationItem(bool installation, IManagedLibrary managedLibrary)
        {
            Installation = installation;
            ManagedLibrary  = managedLibrary;
        }

        internal bool Installation { get; private set; }
   
        internal IManagedLibrary ManagedLibrary { get; private set; }    
    }

    /// <summary>
    /// Stands in for an object by keeping only the type GUIDs of the object and its embedded
    /// objects; the two GUID fields are stored through their serialization attributes.
    /// </summary>
    [TypeGuid("{E6A830B2-1151-4cd6-A57F-050F707B24A7}")]
    [StorageVersion("3.3.0.0")]
    public class EmptyObject : GenericObject2, IEmptyObject
    {
        #region constructors

        public EmptyObject()
            : base()
        {
        }

        /// <summary>
        /// Every type passed in must carry a TypeGuidAttribute, since the first attribute found is
        /// read without a check and an undecorated type throws IndexOutOfRangeException.
        /// </summary>
        public EmptyObject(Type originalObjectType, Type[] originalEmbeddedObjectTypes)
        {
            if (originalObjectType == null)
            {
                throw new ArgumentNullException(nameof(originalObjectType));
            }
            _originalObjectTypeGuid = ((TypeGuidAttribute)originalObjectType.GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;
            if (originalEmbeddedObjectTypes == null)
            {
                // A null embedded-type array is kept as null rather than an empty array.
                _originalEmbeddedObjectTypeGuids = null;
            }
            else
            {
                _originalEmbeddedObjectTypeGuids = new Guid[originalEmbeddedObjectTypes.Length];
                for (int i = 0; i < originalEmbeddedObjectTypes.Length; i++)
                {
                    _originalEmbeddedObjectTypeGuids[i] = ((TypeGuidAttribute)originalEmbeddedObjectTypes[i].GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;
                }
            }
        }
        #endregion

        #region IEmptyObject

        public Guid OriginalObjectTypeGuid
        {
            get
            {
                return _originalObjectTypeGuid;
            }
        }


        public Guid[] OriginalEmbeddedObjectTypeGuids
        {
            get
            {
                return _originalEmbeddedObjectTypeGuids;
            }
        }

        #endregion

        #region properties IObject, IEmbeddedObject

        [DefaultSerialization("OriginalObjectTypeGuid")]
        [StorageVersion("3.3.0.0")]
        [DefaultDuplication(DuplicationMethod.Clone)]
        private Guid _originalObjectTypeGuid;

        [DefaultSerialization("OriginalEmbeddedObjectTypeGuid")]
        [StorageVersion("3.3.0.0")]
        [DefaultDuplication(DuplicationMethod.DeepClone)]
        private Guid[] _originalEmbeddedObjectTypeGuids;
        #endregion

        #region unused properties and methods

        /// <summary>
        /// The members from here on return fixed values: no renaming, no embedded objects, and
        /// every parent and child accepted.
        /// </summary>
        public IMetaObject MetaObject { get; set; }

        public Guid Namespace => Guid.Empty;

        public bool CheckName(string stName)
        {
            return false;
        }

        public bool CanRename => false;


        public void HandleRenamed()
        {
        }


        public string GetPositionText(long nPosition)
        {
            return null;
        }

        public string GetContentString(ref long nPosition, ref int nLength, bool bWord)
        {
            return null;
        }

        public IEmbeddedObject[] EmbeddedObjects => null;

        public IUniqueIdGenerator UniqueIdGenerator => null;

        public bool AcceptsParentObject(IObject parentObject)
        {
            return true;
        }

        public bool AcceptsChildObject(Type childObjectType)
        {
            return true;
        }

        public int CheckRelationships(IObject parentObject, IObject[] childObjects)
        {
            return -1;
        }

        #endregion

        #region implementation of IHasAssociatedOnlineHelpTopic

        /// <summary>
        /// The help keyword is the meta object's name, or null while no meta object is attached.
        /// </summary>
        public string GetOnlineHelpKeyword()
        {
            if (MetaObject == null)
                return null;

            return MetaObject.Name;
        }

        public string GetOnlineHelpUrl()
        {
            return null;
        }

        #endregion
    }

    internal class DisplayNameComparer : IEqualityComparer<string>
    {
        public bool Equals(string x, string y)
        {
            return string.Equals(x.Trim(), y.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(string obj)
        {
            // Trims and lowercases before hashing so that names Equals treats as equal normally
            // also hash alike.
            return obj.Trim().ToLowerInvariant().GetHashCode();
        }

        /// <summary>
        /// Holds no state, so one shared instance can serve every collection.
        /// </summary>
        internal static readonly DisplayNameComparer Singleton = new DisplayNameComparer();
    }
}
