/*
 * Reads localized texts from the embedded resources of this assembly under a fixed manifest name.
 * The resource manager is created on first use and kept in a static field. Each text property asks
 * it for its key again on every read, passing Culture.
 */
namespace PELTELOR.ElreVia.UserManagementUI
{
    /// <summary>The localized strings and images of Strings.resx (manifest name PELTELOR.ElreVia.UserManagementUI.Strings).</summary>
    internal class Strings
    {
        private static System.Resources.ResourceManager s_resourceManager;

        /// <summary>
        /// Built on the first read of any text property and reused afterwards. The base name must
        /// match the manifest name of the embedded resources, or the lookups fail.
        /// </summary>
        internal static System.Resources.ResourceManager ResourceManager =>
            s_resourceManager ?? (s_resourceManager = new System.Resources.ResourceManager("PELTELOR.ElreVia.UserManagementUI.Strings", typeof(Strings).Assembly));

        /// <summary>
        /// When left null, the lookups use the current UI culture of the thread. Once set, every
        /// text property uses that culture from its next read.
        /// </summary>
        internal static System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// Gives null when the key is absent from the resources of every culture in the fallback
        /// chain.
        /// </summary>
        internal static string PromptClearPasswordManager => ResourceManager.GetString("PromptClearPasswordManager", Culture);

        internal static string PasswordMgr_MasterPasswordRequired => ResourceManager.GetString("PasswordMgr_MasterPasswordRequired", Culture);

        internal static string PasswordMismatch => ResourceManager.GetString("PasswordMismatch", Culture);

        internal static string PasswordMgr_UseCredentials => ResourceManager.GetString("PasswordMgr_UseCredentials", Culture);

        internal static string PasswordMgr_SaveCredentials => ResourceManager.GetString("PasswordMgr_SaveCredentials", Culture);

        internal static string PasswordMgr_OpenPasswordMgr => ResourceManager.GetString("PasswordMgr_OpenPasswordMgr", Culture);

        internal static string ImportStoredCredentials_0 => ResourceManager.GetString("ImportStoredCredentials_0", Culture);

        internal static string LoginNameRequired => ResourceManager.GetString("LoginNameRequired", Culture);

        internal static string PasswordMgr_Title => ResourceManager.GetString("PasswordMgr_Title", Culture);

        internal static string PasswordMgr_Reveal => ResourceManager.GetString("PasswordMgr_Reveal", Culture);

        internal static string PasswordMgr_Delete => ResourceManager.GetString("PasswordMgr_Delete", Culture);

        internal static string PasswordMgr_Close => ResourceManager.GetString("PasswordMgr_Close", Culture);

        internal static string PasswordMgr_Subject => ResourceManager.GetString("PasswordMgr_Subject", Culture);

        internal static string PasswordMgr_User => ResourceManager.GetString("PasswordMgr_User", Culture);

        internal static string PasswordMgr_Password => ResourceManager.GetString("PasswordMgr_Password", Culture);
    }
}
