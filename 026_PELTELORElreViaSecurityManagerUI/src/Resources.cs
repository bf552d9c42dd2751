/*
 * Gives the security UI its localized strings and icons: each property asks one lazily created
 * ResourceManager for its key, in the culture held by Culture.
 */
namespace PELTELOR.ElreVia.SecurityManager.UI
{
    /// <summary>The localized strings and images of Resources.resx (manifest name PELTELOR.ElreVia.SecurityManager.UI.Resources).</summary>
    internal class Resources
    {
        /// <summary>
        /// Created by the first read of ResourceManager and reused by every later lookup.
        /// </summary>
        private static System.Resources.ResourceManager s_resourceManager;

        internal static System.Resources.ResourceManager ResourceManager =>
            s_resourceManager ?? (s_resourceManager = new System.Resources.ResourceManager("PELTELOR.ElreVia.SecurityManager.UI.Resources", typeof(Resources).Assembly));

        /// <summary>
        /// Null by default, which makes lookups use the current UI culture; setting it forces that
        /// culture for every later string and icon.
        /// </summary>
        internal static System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// The key is a literal string that must equal the name of the resx entry; a missing key
        /// yields null.
        /// </summary>
        internal static string SecurityScreenName => ResourceManager.GetString("SecurityScreenName", Culture);

        internal static string SecurityScreenDescription => ResourceManager.GetString("SecurityScreenDescription", Culture);

        internal static string OnlineUser_SelectDefaultGroup => ResourceManager.GetString("OnlineUser_SelectDefaultGroup", Culture);

        internal static string InfoPasswordPolicyNotAvailable => ResourceManager.GetString("InfoPasswordPolicyNotAvailable", Culture);

        internal static string InfoImplicitRuleNotEmpty => ResourceManager.GetString("InfoImplicitRuleNotEmpty", Culture);

        internal static string InfoImplicitRuleNoSpaces => ResourceManager.GetString("InfoImplicitRuleNoSpaces", Culture);

        internal static string InfoImplicitRuleMustDifferFromPrevious => ResourceManager.GetString("InfoImplicitRuleMustDifferFromPrevious", Culture);

        internal static string InfoPasswordsDonotMatch => ResourceManager.GetString("InfoPasswordsDonotMatch", Culture);

        internal static string Warning_InvalidCharacterInUsername => ResourceManager.GetString("Warning_InvalidCharacterInUsername", Culture);

        internal static string SecurityScreen_AddUser => ResourceManager.GetString("SecurityScreen_AddUser", Culture);

        internal static string SecurityScreen_EditUser => ResourceManager.GetString("SecurityScreen_EditUser", Culture);

        internal static string SecurityScreen_User => ResourceManager.GetString("SecurityScreen_User", Culture);

        internal static string SecurityScreen_Group => ResourceManager.GetString("SecurityScreen_Group", Culture);

        internal static string SecurityScreen_AddUserCaption => ResourceManager.GetString("SecurityScreen_AddUserCaption", Culture);

        /// <summary>
        /// Used as a format string: EditUser passes the user's name as its only argument.
        /// </summary>
        internal static string SecurityScreen_EditUserCaption => ResourceManager.GetString("SecurityScreen_EditUserCaption", Culture);

        /// <summary>
        /// The cast expects the entry to be stored as an Icon; an entry of another type throws
        /// InvalidCastException, and a missing entry gives null.
        /// </summary>
        internal static System.Drawing.Icon PasswordCheckAttention => (System.Drawing.Icon)ResourceManager.GetObject("PasswordCheckAttention", Culture);

        internal static System.Drawing.Icon Eye => (System.Drawing.Icon)ResourceManager.GetObject("Eye", Culture);

        internal static System.Drawing.Icon EyeOff => (System.Drawing.Icon)ResourceManager.GetObject("EyeOff", Culture);

        /// <summary>
        /// Read once into UIHelper.ICON_SECURITY_SCREEN, which the screen returns as both its small
        /// and large icon.
        /// </summary>
        internal static System.Drawing.Icon SecurityScreen => (System.Drawing.Icon)ResourceManager.GetObject("SecurityScreen", Culture);
    }
}
