/*
 * Gives typed access to the online manager's localized messages. Each property looks its key up
 * through one shared resource manager in the culture held in Culture, and reads it again on every
 * call. A change of Culture therefore shows at the next read, for example in the message
 * ThrowResultException puts into its exception.
 */
using System.Globalization;
using System.Resources;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// The localized strings (Strings.resx) of the online manager.
	/// </summary>
	internal class Strings
	{
		/// <summary>
		/// Stays null until ResourceManager is first read, then holds the manager every property
		/// uses.
		/// </summary>
		private static ResourceManager s_resourceManager;

		/// <summary>
		/// The base name must match the namespace and name of the embedded Strings resource, or no
		/// key is found and GetString returns null.
		/// </summary>
		internal static ResourceManager ResourceManager
			=> s_resourceManager ?? (s_resourceManager = new ResourceManager("PELTELOR.ElreVia.OnlineManager.Strings", typeof(Strings).Assembly));

		/// <summary>
		/// Null means the calling thread's current UI culture, which ResourceManager.GetString uses
		/// when given a null culture.
		/// </summary>
		internal static CultureInfo Culture { get; set; }

		internal static string ApplicationNotLoggedIn => ResourceManager.GetString("ApplicationNotLoggedIn", Culture);

		internal static string CodeToExecCompileErrors => ResourceManager.GetString("CodeToExecCompileErrors", Culture);

		internal static string DeleteDenied => ResourceManager.GetString("DeleteDenied", Culture);

		internal static string ErrCheckIdNotSupported => ResourceManager.GetString("ErrCheckIdNotSupported", Culture);

		internal static string TargetMismatch => ResourceManager.GetString("TargetMismatch", Culture);

		internal static string TargetMismatchWithDetails => ResourceManager.GetString("TargetMismatchWithDetails", Culture);

		internal static string DownloadFailedWithDetails => ResourceManager.GetString("DownloadFailedWithDetails", Culture);

		internal static string ProgressDownloading => ResourceManager.GetString("ProgressDownloading", Culture);

		internal static string ProgressDownloadingOld => ResourceManager.GetString("ProgressDownloadingOld", Culture);

		internal static string SendingDownloadInfo => ResourceManager.GetString("SendingDownloadInfo", Culture);

		internal static string Warning_DongleEncryption_Unsecure => ResourceManager.GetString("Warning_DongleEncryption_Unsecure", Culture);

		internal static string ErrNoDownloadInfo => ResourceManager.GetString("ErrNoDownloadInfo", Culture);

		internal static string AppInvalidException => ResourceManager.GetString("AppInvalidException", Culture);

		/// <summary>
		/// The message of the LicenseExceededException that ThrowResultException throws for
		/// ERROR.LicenseExceeded.
		/// </summary>
		internal static string Error_LicenseExceeded => ResourceManager.GetString("Error_LicenseExceeded", Culture);

		internal static string ErrNoBufferSizeException => ResourceManager.GetString("ErrNoBufferSizeException", Culture);

		internal static string ErrLoadingProviderTags => ResourceManager.GetString("ErrLoadingProviderTags", Culture);

		internal static string LoginFailed => ResourceManager.GetString("LoginFailed", Culture);

		internal static string ApplicationNotOnDevice => ResourceManager.GetString("ApplicationNotOnDevice", Culture);

		internal static string ApplicationChanged => ResourceManager.GetString("ApplicationChanged", Culture);

		internal static string DeviceNotConnected => ResourceManager.GetString("DeviceNotConnected", Culture);

		/// <summary>
		/// A composite format string: ThrowResultException formats it with the failing ERROR code
		/// as the first argument.
		/// </summary>
		internal static string ServiceFailed => ResourceManager.GetString("ServiceFailed", Culture);

		internal static string NoDeviceForApplication => ResourceManager.GetString("NoDeviceForApplication", Culture);
	}
}
