/*
 * Gives typed access to the Strings manifest. It works like the Resources class, but all of its
 * entries are text. Each property reads its key through one ResourceManager, created on the first
 * read, with the optional Culture, and a key it cannot find comes back as null. Commands and
 * dialogs of the licence manager read their titles, labels and messages from here at the moment
 * they build or show them.
 */
namespace LicenseManager
{
    /// <summary>The localized strings and images of Strings.resx (manifest name LicenseManager.Strings).</summary>
    internal class Strings
    {
        /// <summary>
        /// This stays null until the first property read creates the manager.
        /// </summary>
        private static System.Resources.ResourceManager s_resourceManager;

        /// <summary>
        /// The manager is created on the first read and reused after that; this class and Resources
        /// each keep their own manager.
        /// </summary>
        internal static System.Resources.ResourceManager ResourceManager =>
            s_resourceManager ?? (s_resourceManager = new System.Resources.ResourceManager("LicenseManager.Strings", typeof(Strings).Assembly));

        /// <summary>
        /// This is null unless set. A value set here affects every later read, since no text is
        /// cached per key.
        /// </summary>
        internal static System.Globalization.CultureInfo Culture { get; set; }

        internal static string Blink => ResourceManager.GetString("Blink", Culture);

        /// <summary>
        /// BorrowClient, BorrowServer and StandardLicense share their names with the members of
        /// CmLicenseBorrowType.
        /// </summary>
        internal static string BorrowClient => ResourceManager.GetString("BorrowClient", Culture);

        internal static string BorrowServer => ResourceManager.GetString("BorrowServer", Culture);

        internal static string ContainerNotFound => ResourceManager.GetString("ContainerNotFound", Culture);

        internal static string Error_AllLicensesAlreadyActivated => ResourceManager.GetString("Error_AllLicensesAlreadyActivated", Culture);

        internal static string Error_ContainerDoesNotFitToTicket => ResourceManager.GetString("Error_ContainerDoesNotFitToTicket", Culture);

        internal static string Expired => ResourceManager.GetString("Expired", Culture);

        internal static string FirmCodeInContainerNotFound => ResourceManager.GetString("FirmCodeInContainerNotFound", Culture);

        /// <summary>
        /// The status-field texts come in Single and Multi or Multiple forms. The caller chooses
        /// the form by how many licences the message is about.
        /// </summary>
        internal static string LicenseExpirationStatusField_Text_Expired__Multi => ResourceManager.GetString("LicenseExpirationStatusField_Text_Expired__Multi", Culture);

        internal static string LicenseExpirationStatusField_Text_Expired__Single => ResourceManager.GetString("LicenseExpirationStatusField_Text_Expired__Single", Culture);

        internal static string LicenseExpirationStatusField_Text__Multiple => ResourceManager.GetString("LicenseExpirationStatusField_Text__Multiple", Culture);

        internal static string LicenseExpirationStatusField_Text__Single => ResourceManager.GetString("LicenseExpirationStatusField_Text__Single", Culture);

        internal static string LicenseExpirationStatusField_TooltipText_Multiple => ResourceManager.GetString("LicenseExpirationStatusField_TooltipText_Multiple", Culture);

        internal static string LicenseExpirationStatusField_TooltipText_Single => ResourceManager.GetString("LicenseExpirationStatusField_TooltipText_Single", Culture);

        internal static string LicenseExpiredStatusField_TooltipText_Multiple => ResourceManager.GetString("LicenseExpiredStatusField_TooltipText_Multiple", Culture);

        internal static string LicenseExpiredStatusField_TooltipText_Single => ResourceManager.GetString("LicenseExpiredStatusField_TooltipText_Single", Culture);

        /// <summary>
        /// The command titles below also serve as window captions: RestoreLicensesDialog uses the
        /// restore title and ReturnLicensesDialog the return title.
        /// </summary>
        internal static string LicenseManagerDialogCmBorrowLicense => ResourceManager.GetString("LicenseManagerDialogCmBorrowLicense", Culture);

        internal static string LicenseManagerDialogCmRestoreLicense => ResourceManager.GetString("LicenseManagerDialogCmRestoreLicense", Culture);

        internal static string LicenseManagerDialogCmReturnLicense => ResourceManager.GetString("LicenseManagerDialogCmReturnLicense", Culture);

        internal static string LicenseSuccessfullyBorrowed => ResourceManager.GetString("LicenseSuccessfullyBorrowed", Culture);

        /// <summary>
        /// ReturnLicensesDialog shows this only after ReturnLicense has returned without an
        /// exception.
        /// </summary>
        internal static string LicenseSuccessfullyReturned => ResourceManager.GetString("LicenseSuccessfullyReturned", Culture);

        internal static string Localhost => ResourceManager.GetString("Localhost", Culture);

        internal static string NoContainerSelected => ResourceManager.GetString("NoContainerSelected", Culture);

        internal static string NoLicenseSelected => ResourceManager.GetString("NoLicenseSelected", Culture);

        internal static string RefreshContainer => ResourceManager.GetString("RefreshContainer", Culture);

        internal static string StandardLicense => ResourceManager.GetString("StandardLicense", Culture);

        /// <summary>
        /// LicenseManagerCommand uses this as its Name and also as its ToolTipText.
        /// </summary>
        internal static string LicenseManagerCommand_Name => ResourceManager.GetString("LicenseManagerCommand_Name", Culture);

        internal static string LicenseManagerCommand_Description => ResourceManager.GetString("LicenseManagerCommand_Description", Culture);

        /// <summary>
        /// LicenseManagerCommand passes this to the licence manager dialog's SetDefaultValues,
        /// together with its default firm codes.
        /// </summary>
        internal static string DefaultLicenseServer => ResourceManager.GetString("DefaultLicenseServer", Culture);

        internal static string BorrowOptionsDialog_Title => ResourceManager.GetString("BorrowOptionsDialog_Title", Culture);

        internal static string BorrowOptionsDialog_Container => ResourceManager.GetString("BorrowOptionsDialog_Container", Culture);

        internal static string BorrowOptionsDialog_Days => ResourceManager.GetString("BorrowOptionsDialog_Days", Culture);

        /// <summary>
        /// Both the restore and the return dialogs use this text for their Cancel button.
        /// </summary>
        internal static string Cancel => ResourceManager.GetString("Cancel", Culture);

        /// <summary>
        /// RestoreLicensesDialog also uses this text for its own ticket label, so changing it
        /// changes both dialogs.
        /// </summary>
        internal static string ReturnLicensesDialog_Ticket => ResourceManager.GetString("ReturnLicensesDialog_Ticket", Culture);

        internal static string ReturnLicensesDialog_Server => ResourceManager.GetString("ReturnLicensesDialog_Server", Culture);

        /// <summary>
        /// This labels the licence list whose chosen entry gives ReturnLicense its firm code.
        /// </summary>
        internal static string ReturnLicensesDialog_License => ResourceManager.GetString("ReturnLicensesDialog_License", Culture);
    }
}
