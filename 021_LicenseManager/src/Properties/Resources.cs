/*
 * Gives typed access to the Resources manifest. Every property looks up its key through one
 * ResourceManager, created on first use, and passes Culture with it; a null Culture makes
 * ResourceManager use the current UI culture. Strings come from GetString. Pictures come from
 * GetObject, cast to Icon or Bitmap. For a key it cannot find, ResourceManager returns null, so a
 * missing entry reaches the caller as null rather than an exception.
 */
namespace LicenseManager.Properties
{
    /// <summary>The localized strings and images of Resources.resx (manifest name LicenseManager.Properties.Resources).</summary>
    internal class Resources
    {
        /// <summary>
        /// This stays null until the first property read creates the manager.
        /// </summary>
        private static System.Resources.ResourceManager s_resourceManager;

        /// <summary>
        /// The ?? assignment creates the manager on the first read and returns the stored one on
        /// every later read.
        /// </summary>
        internal static System.Resources.ResourceManager ResourceManager =>
            s_resourceManager ?? (s_resourceManager = new System.Resources.ResourceManager("LicenseManager.Properties.Resources", typeof(Resources).Assembly));

        /// <summary>
        /// This is null unless set. A value set here applies to every lookup that follows, because
        /// nothing is cached per entry: each property reads the resource again on each access.
        /// </summary>
        internal static System.Globalization.CultureInfo Culture { get; set; }

        internal static string ContainerRequired => ResourceManager.GetString("ContainerRequired", Culture);

        internal static string Days => ResourceManager.GetString("Days", Culture);

        internal static string DongleItem_Prefix => ResourceManager.GetString("DongleItem_Prefix", Culture);

        internal static string ServerItem_Prefix => ResourceManager.GetString("ServerItem_Prefix", Culture);

        internal static string FilePathRequired => ResourceManager.GetString("FilePathRequired", Culture);

        internal static string FirmCodeRequired => ResourceManager.GetString("FirmCodeRequired", Culture);

        internal static string InvalidTicketId => ResourceManager.GetString("InvalidTicketId", Culture);

        internal static string LicenseNotInstalled => ResourceManager.GetString("LicenseNotInstalled", Culture);

        internal static string LicenseServerRequired => ResourceManager.GetString("LicenseServerRequired", Culture);

        internal static string LicenseSuccessfullyInstalled => ResourceManager.GetString("LicenseSuccessfullyInstalled", Culture);

        internal static string NA => ResourceManager.GetString("NA", Culture);

        internal static string NoLicenseProviderFound => ResourceManager.GetString("NoLicenseProviderFound", Culture);

        internal static string NoOpenLicenseFound => ResourceManager.GetString("NoOpenLicenseFound", Culture);

        internal static string NumberSelectedText => ResourceManager.GetString("NumberSelectedText", Culture);

        internal static string SelectAtLeastOneLicense => ResourceManager.GetString("SelectAtLeastOneLicense", Culture);

        internal static string SpecifiedDeviceNotFound => ResourceManager.GetString("SpecifiedDeviceNotFound", Culture);

        /// <summary>
        /// The image properties cast GetObject's result directly. A resource stored under one of
        /// these keys with a different type makes the cast throw InvalidCastException.
        /// </summary>
        internal static System.Drawing.Icon Green => (System.Drawing.Icon)ResourceManager.GetObject("Green", Culture);

        internal static System.Drawing.Icon Yellow => (System.Drawing.Icon)ResourceManager.GetObject("Yellow", Culture);

        internal static System.Drawing.Icon Red => (System.Drawing.Icon)ResourceManager.GetObject("Red", Culture);

        /// <summary>
        /// LicenseManagerCommand uses this icon as both its SmallIcon and its LargeIcon.
        /// </summary>
        internal static System.Drawing.Icon dongle => (System.Drawing.Icon)ResourceManager.GetObject("dongle", Culture);

        internal static System.Drawing.Icon ELREVIA_Container => (System.Drawing.Icon)ResourceManager.GetObject("ELREVIA_Container", Culture);

        /// <summary>
        /// The four bitmaps below are returned as Bitmap, not Icon, so callers that need an Icon
        /// cannot use them directly.
        /// </summary>
        internal static System.Drawing.Bitmap laptop_ELREVIA => (System.Drawing.Bitmap)ResourceManager.GetObject("laptop_ELREVIA", Culture);

        internal static System.Drawing.Bitmap plc => (System.Drawing.Bitmap)ResourceManager.GetObject("plc", Culture);

        internal static System.Drawing.Bitmap dongl_small => (System.Drawing.Bitmap)ResourceManager.GetObject("dongl_small", Culture);

        internal static System.Drawing.Bitmap softcontainer => (System.Drawing.Bitmap)ResourceManager.GetObject("softcontainer", Culture);
    }
}
