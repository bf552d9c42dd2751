/*
 * Each property looks up a fixed key in the compiled resource table and returns the text for
 * Culture. The resource manager is created on first use and kept. Every property reads again on
 * each access, so a change of Culture affects all later reads. A key that has no entry gives null.
 */
namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    /// <summary>The localized strings and images of Strings.resx (manifest name PELTELOR.ElreVia.DeviceCommunicationEditor.Strings).</summary>
    internal class Strings
    {
        /// <summary>
        /// Cached manager; it stays null until ResourceManager is first read.
        /// </summary>
        private static System.Resources.ResourceManager s_resourceManager;

        /// <summary>
        /// Two threads reading this at the same moment may each create a manager; both read the
        /// same resources, and the last one stored is kept. GetString throws
        /// MissingManifestResourceException when no resource table of this name exists in the
        /// assembly.
        /// </summary>
        internal static System.Resources.ResourceManager ResourceManager =>
            s_resourceManager ?? (s_resourceManager = new System.Resources.ResourceManager("PELTELOR.ElreVia.DeviceCommunicationEditor.Strings", typeof(Strings).Assembly));

        /// <summary>
        /// Null means GetString uses the current UI culture of the calling thread. The property is
        /// static, so a value set here applies to every thread and every caller of this class.
        /// </summary>
        internal static System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// Every key string must match its resource entry name exactly, including its spelling, so
        /// renaming a property keeps lookups working only while its key string stays unchanged. For
        /// a culture that lacks an entry, GetString falls back through the parent cultures to the
        /// neutral resources. The text comes back as stored, and filling any placeholders is left
        /// to the caller.
        /// </summary>
        internal static string Application_State_Breakpoint => ResourceManager.GetString("Application_State_Breakpoint", Culture);

        internal static string Application_State_Run => ResourceManager.GetString("Application_State_Run", Culture);

        internal static string Application_State_Single_Cycle => ResourceManager.GetString("Application_State_Single_Cycle", Culture);

        internal static string BackupAndRestore_Aborting_FileTransferFailed => ResourceManager.GetString("BackupAndRestore_Aborting_FileTransferFailed", Culture);

        internal static string BackupAndRestore_BackupInProgress => ResourceManager.GetString("BackupAndRestore_BackupInProgress", Culture);

        internal static string BackupAndRestore_ErroRestoringRetains => ResourceManager.GetString("BackupAndRestore_ErroRestoringRetains", Culture);

        internal static string BackupAndRestore_ErrorSavingRetains => ResourceManager.GetString("BackupAndRestore_ErrorSavingRetains", Culture);

        internal static string BackupAndRestore_FileSystem => ResourceManager.GetString("BackupAndRestore_FileSystem", Culture);

        internal static string BackupAndRestore_IncosistentBackupFile => ResourceManager.GetString("BackupAndRestore_IncosistentBackupFile", Culture);

        internal static string BackupAndRestore_InvalidDeviceIdent => ResourceManager.GetString("BackupAndRestore_InvalidDeviceIdent", Culture);

        internal static string BackupAndRestore_NoBackupsFound => ResourceManager.GetString("BackupAndRestore_NoBackupsFound", Culture);

        internal static string BackupAndRestore_NoFilesToBackup => ResourceManager.GetString("BackupAndRestore_NoFilesToBackup", Culture);

        internal static string BackupAndRestore_NoInformation => ResourceManager.GetString("BackupAndRestore_NoInformation", Culture);

        internal static string BackupAndRestore_NotSupported => ResourceManager.GetString("BackupAndRestore_NotSupported", Culture);

        internal static string BackupAndRestore_PleaseStopApplications => ResourceManager.GetString("BackupAndRestore_PleaseStopApplications", Culture);

        internal static string BackupAndRestore_RestoreAborted_WrongAppState => ResourceManager.GetString("BackupAndRestore_RestoreAborted_WrongAppState", Culture);

        internal static string BackupAndRestore_RestoreInProgress => ResourceManager.GetString("BackupAndRestore_RestoreInProgress", Culture);

        internal static string BackupAndRestore_UnzippingFile => ResourceManager.GetString("BackupAndRestore_UnzippingFile", Culture);

        internal static string BackupAndRestore_ZippingFile => ResourceManager.GetString("BackupAndRestore_ZippingFile", Culture);

        /// <summary>
        /// Denied and Granted are keys of their own, separate from UserRightDenied and
        /// UserRightGranted, so changing one entry leaves the other text as it is.
        /// </summary>
        internal static string Denied => ResourceManager.GetString("Denied", Culture);

        internal static string Error_BR_InconsistentMetaInfoFile => ResourceManager.GetString("Error_BR_InconsistentMetaInfoFile", Culture);

        internal static string FileNotValid => ResourceManager.GetString("FileNotValid", Culture);

        internal static string FileSizeError => ResourceManager.GetString("FileSizeError", Culture);

        internal static string FileTansferFinish => ResourceManager.GetString("FileTansferFinish", Culture);

        internal static string FileTransfer => ResourceManager.GetString("FileTransfer", Culture);

        internal static string FileTransferDownload => ResourceManager.GetString("FileTransferDownload", Culture);

        internal static string FileTransferInitialize => ResourceManager.GetString("FileTransferInitialize", Culture);

        internal static string FileTransferUpload => ResourceManager.GetString("FileTransferUpload", Culture);

        internal static string GenericDescription => ResourceManager.GetString("GenericDescription", Culture);

        internal static string GenericIdentifier => ResourceManager.GetString("GenericIdentifier", Culture);

        internal static string Granted => ResourceManager.GetString("Granted", Culture);

        /// <summary>
        /// Used as the header of the first column of the rights matrix in RightsTreeTableModel.
        /// </summary>
        internal static string Group => ResourceManager.GetString("Group", Culture);

        internal static string HardDongleText => ResourceManager.GetString("HardDongleText", Culture);

        internal static string InvalidAddressSpecification => ResourceManager.GetString("InvalidAddressSpecification", Culture);

        internal static string InvalidFileName => ResourceManager.GetString("InvalidFileName", Culture);

        internal static string Lic_NoDongleFoundOnDevice => ResourceManager.GetString("Lic_NoDongleFoundOnDevice", Culture);

        internal static string Lic_NotSupported => ResourceManager.GetString("Lic_NotSupported", Culture);

        internal static string Lic_UploadFailed => ResourceManager.GetString("Lic_UploadFailed", Culture);

        internal static string LicenseServer3S => ResourceManager.GetString("LicenseServer3S", Culture);

        internal static string ManageFavoriteDevices => ResourceManager.GetString("ManageFavoriteDevices", Culture);

        internal static string ManageGateways => ResourceManager.GetString("ManageGateways", Culture);

        internal static string Mode_AddDevice_IP_TCP => ResourceManager.GetString("Mode_AddDevice_IP_TCP", Culture);

        internal static string Mode_AddDevice_Name => ResourceManager.GetString("Mode_AddDevice_Name", Culture);

        internal static string Mode_AddDevice_NodeAddress => ResourceManager.GetString("Mode_AddDevice_NodeAddress", Culture);

        internal static string NotDefined => ResourceManager.GetString("NotDefined", Culture);

        /// <summary>
        /// These four permission texts are the remaining column headers of RightsTreeTableModel,
        /// added there in the order AddRemoveChildren, Modify, View, Execute.
        /// </summary>
        internal static string PermissionAddRemoveChildren => ResourceManager.GetString("PermissionAddRemoveChildren", Culture);

        internal static string PermissionExecute => ResourceManager.GetString("PermissionExecute", Culture);

        internal static string PermissionModify => ResourceManager.GetString("PermissionModify", Culture);

        internal static string PermissionView => ResourceManager.GetString("PermissionView", Culture);

        internal static string ProgressDownload => ResourceManager.GetString("ProgressDownload", Culture);

        internal static string ProgressFinish => ResourceManager.GetString("ProgressFinish", Culture);

        internal static string ProgressInitialize => ResourceManager.GetString("ProgressInitialize", Culture);

        internal static string ProgressUpload => ResourceManager.GetString("ProgressUpload", Culture);

        internal static string ReadingFileInfo => ResourceManager.GetString("ReadingFileInfo", Culture);

        internal static string ReloadLicenseFromServerError => ResourceManager.GetString("ReloadLicenseFromServerError", Culture);

        internal static string RestoreLicenseError => ResourceManager.GetString("RestoreLicenseError", Culture);

        internal static string SoftcontainerText => ResourceManager.GetString("SoftcontainerText", Culture);

        /// <summary>
        /// Each UserRight entry is looked up on its own, so a missing entry gives null for that
        /// text only.
        /// </summary>
        internal static string UserRightCleared => ResourceManager.GetString("UserRightCleared", Culture);

        internal static string UserRightDenied => ResourceManager.GetString("UserRightDenied", Culture);

        internal static string UserRightGranted => ResourceManager.GetString("UserRightGranted", Culture);

        internal static string UserRightIndeterminate => ResourceManager.GetString("UserRightIndeterminate", Culture);

        internal static string UserRightNotAvailable => ResourceManager.GetString("UserRightNotAvailable", Culture);

        internal static string UserRightsDeniedByParent => ResourceManager.GetString("UserRightsDeniedByParent", Culture);

        internal static string UserRightsGrantedByParent => ResourceManager.GetString("UserRightsGrantedByParent", Culture);

        internal static string LoadingDeviceDonglesFailed => ResourceManager.GetString("LoadingDeviceDonglesFailed", Culture);

        internal static string ErrNotConnected => ResourceManager.GetString("ErrNotConnected", Culture);

        /// <summary>
        /// DontAskAgainControl reads this once for its check box text when it is constructed, so a
        /// later change of Culture does not relabel an existing control.
        /// </summary>
        internal static string DontAskAgain => ResourceManager.GetString("DontAskAgain", Culture);
    }
}
