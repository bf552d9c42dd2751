using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    /// <summary>
    /// Backs up the files of a device into a backup file (.tbf) and restores them, with or without a user interface.
    /// </summary>
    public interface IBackupAndRestoreService
    {
        System.Windows.Forms.Control Control { get; }
        void Invoke(IOnlineDevice11 online, bool bRunNoUI);
        void Shutdown();
        IBackupAndRestoreInformation ReadBackupInformationFromDeviceNoUI();
        void StartCreatingBackupFileNoUI(IBackupAndRestoreInformation info, string stPathAndFileName);
        void EndCreatingBackupFileNoUI(bool bError);
        void StartRestoreToDeviceNoUI(bool bForce, bool bActivateBootApps, IBackupAndRestoreInformation info);
        void EndRestoreToDeviceNoUI(bool bError);
        IBackupAndRestoreInformation GetInformationFromBackupFile(string stPathAndFileName);
    }
}
