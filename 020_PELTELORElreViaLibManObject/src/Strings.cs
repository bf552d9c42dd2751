/*
 * Exposes each localised text of the plug-in as a static property. Each property reads the
 * resource with the same key from the embedded resources named
 * PELTELOR.ElreVia.LibManObject.Strings. The resource manager is created on first use and then
 * kept. Every property looks its text up again on each read, using the Culture the class holds, so
 * texts follow whatever culture was set last.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System.Globalization;

	/// <summary>
	/// The string resources of this plug-in (Strings.resx).
	/// </summary>
	internal class Strings
	{
		/// <summary>
		/// Null until the first read of ResourceManager, which fills it and reuses it afterwards.
		/// </summary>
		private static System.Resources.ResourceManager s_resourceManager;

		/// <summary>
		/// Every property goes through this getter, so the first read of any text creates the
		/// manager.
		/// </summary>
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (s_resourceManager == null)
					s_resourceManager = new System.Resources.ResourceManager("PELTELOR.ElreVia.LibManObject.Strings", typeof(Strings).Assembly);
				return s_resourceManager;
			}
		}

		/// <summary>
		/// Null by default, which makes GetString use the thread's current UI culture. Setting it
		/// changes every property below on its next read.
		/// </summary>
		internal static CultureInfo Culture { get; set; }

		/// <summary>
		/// Each key is the same text as its property name. Renaming one without the other makes
		/// GetString return null rather than throw.
		/// </summary>
		internal static string ConsistencyCheckFailed1 => ResourceManager.GetString("ConsistencyCheckFailed1", Culture);

		/// <summary>
		/// The numbered suffix is part of the key, so the two texts are separate resources and are
		/// not formatted variants of one another.
		/// </summary>
		internal static string ConsistencyCheckFailed2 => ResourceManager.GetString("ConsistencyCheckFailed2", Culture);

		internal static string CopyingObjectStubsTask => ResourceManager.GetString("CopyingObjectStubsTask", Culture);

		internal static string CopyingObjectStubsUnit => ResourceManager.GetString("CopyingObjectStubsUnit", Culture);

		internal static string DocExportFailed => ResourceManager.GetString("DocExportFailed", Culture);

		internal static string DocExportNotAvailable => ResourceManager.GetString("DocExportNotAvailable", Culture);

		internal static string DocScriptingErrorCode => ResourceManager.GetString("DocScriptingErrorCode", Culture);

		internal static string DocScriptingMessageCreatedOK => ResourceManager.GetString("DocScriptingMessageCreatedOK", Culture);

		internal static string DocScriptingNotAvailable => ResourceManager.GetString("DocScriptingNotAvailable", Culture);

		internal static string DocScriptingNotInstalled => ResourceManager.GetString("DocScriptingNotInstalled", Culture);

		internal static string DownloadInProgress => ResourceManager.GetString("DownloadInProgress", Culture);

		/// <summary>
		/// Underscores in names such as this and VersionTooOld_Error are part of the key and must
		/// stay exactly as written.
		/// </summary>
		internal static string Error_NoValidX509User => ResourceManager.GetString("Error_NoValidX509User", Culture);

		internal static string InstallLibraryAlreadyInstalled => ResourceManager.GetString("InstallLibraryAlreadyInstalled", Culture);

		internal static string InstallLibraryExists => ResourceManager.GetString("InstallLibraryExists", Culture);

		internal static string InstallLibraryNamespacesAreDifferent => ResourceManager.GetString("InstallLibraryNamespacesAreDifferent", Culture);

		internal static string LibManObjectDescription => ResourceManager.GetString("LibManObjectDescription", Culture);

		internal static string LibManObjectName => ResourceManager.GetString("LibManObjectName", Culture);

		internal static string LibraryFormat_CompiledLibrary => ResourceManager.GetString("LibraryFormat_CompiledLibrary", Culture);

		internal static string LibraryFormat_CompiledLibraryV3 => ResourceManager.GetString("LibraryFormat_CompiledLibraryV3", Culture);

		internal static string LibraryLicenseProtectionDongleException => ResourceManager.GetString("LibraryLicenseProtectionDongleException", Culture);

		/// <summary>
		/// Returned by OEMLibraryLicenseInfo.NoLicenseText, so changing this key changes that text.
		/// </summary>
		internal static string LibraryLicenseProtectionProviderException => ResourceManager.GetString("LibraryLicenseProtectionProviderException", Culture);

		internal static string ManagedLibraryDependencyCycleException => ResourceManager.GetString("ManagedLibraryDependencyCycleException", Culture);

		internal static string ManagedLibraryIncompatibleException => ResourceManager.GetString("ManagedLibraryIncompatibleException", Culture);

		internal static string ManagedLibraryIncompletelyLoadedException => ResourceManager.GetString("ManagedLibraryIncompletelyLoadedException", Culture);

		internal static string ManagedLibraryIsInBlacklistException => ResourceManager.GetString("ManagedLibraryIsInBlacklistException", Culture);

		internal static string ManagedLibraryLoadException => ResourceManager.GetString("ManagedLibraryLoadException", Culture);

		internal static string ManagedLibraryNoCompanyException => ResourceManager.GetString("ManagedLibraryNoCompanyException", Culture);

		internal static string ManagedLibraryNoProjectInfoException => ResourceManager.GetString("ManagedLibraryNoProjectInfoException", Culture);

		internal static string ManagedLibraryNoTitleException => ResourceManager.GetString("ManagedLibraryNoTitleException", Culture);

		internal static string ManagedLibraryNoVersionException => ResourceManager.GetString("ManagedLibraryNoVersionException", Culture);

		internal static string ManagedLibraryNotInstalledException => ResourceManager.GetString("ManagedLibraryNotInstalledException", Culture);

		internal static string ManagedLibraryNotVerifiedException => ResourceManager.GetString("ManagedLibraryNotVerifiedException", Culture);

		internal static string ManagedLibraryReferencesUnmanagedLibraryException => ResourceManager.GetString("ManagedLibraryReferencesUnmanagedLibraryException", Culture);

		internal static string ManagedLibraryUnknownLicensingFirmCodeException => ResourceManager.GetString("ManagedLibraryUnknownLicensingFirmCodeException", Culture);

		internal static string ManagedLibraryUnknownLicensingProductCodeException => ResourceManager.GetString("ManagedLibraryUnknownLicensingProductCodeException", Culture);

		internal static string NoCertificateError => ResourceManager.GetString("NoCertificateError", Culture);

		internal static string NoCertificateErrorDetailed => ResourceManager.GetString("NoCertificateErrorDetailed", Culture);

		internal static string PlaceholderLibraryNotResolvedException => ResourceManager.GetString("PlaceholderLibraryNotResolvedException", Culture);

		/// <summary>
		/// The archive category texts come as separately looked-up name and description pairs, here
		/// and at ProjectArchiveCategory below.
		/// </summary>
		internal static string ProfileProjectArchiveCategoryDescription => ResourceManager.GetString("ProfileProjectArchiveCategoryDescription", Culture);

		internal static string ProfileProjectArchiveCategoryName => ResourceManager.GetString("ProfileProjectArchiveCategoryName", Culture);

		internal static string ProgressDocCreating => ResourceManager.GetString("ProgressDocCreating", Culture);

		internal static string ProgressDocExporting => ResourceManager.GetString("ProgressDocExporting", Culture);

		internal static string ProgressDocExtracting => ResourceManager.GetString("ProgressDocExtracting", Culture);

		internal static string ProgressDocFailed => ResourceManager.GetString("ProgressDocFailed", Culture);

		internal static string ProjectArchiveCategoryDescription => ResourceManager.GetString("ProjectArchiveCategoryDescription", Culture);

		internal static string ProjectArchiveCategoryName => ResourceManager.GetString("ProjectArchiveCategoryName", Culture);

		internal static string RepositoryNotAvailable => ResourceManager.GetString("RepositoryNotAvailable", Culture);

		internal static string ResolutionInfoUnknown => ResourceManager.GetString("ResolutionInfoUnknown", Culture);

		internal static string SourceLibraryInProjectArchiveAttention => ResourceManager.GetString("SourceLibraryInProjectArchiveAttention", Culture);

		internal static string StoringLanguageModel => ResourceManager.GetString("StoringLanguageModel", Culture);

		internal static string VersionTooOld_Error => ResourceManager.GetString("VersionTooOld_Error", Culture);

		internal static string WrongExtension => ResourceManager.GetString("WrongExtension", Culture);
	}
}
