// Stand-in for the IDE's online device (PELTELOR.ElreVia.Core.Online): the connection to one
// device and its services; declaration only (part 024's OnlineDevice serves it).
using System;

namespace PELTELOR.ElreVia.Core.Online
{
    public interface IOnlineDevice
    {
        Guid DeviceObjectGuid { get; }
        bool IsConnected { get; }
        /// <summary>Connects and logs in to the device.</summary>
        void Connect();
        void Disconnect();
        /// <summary>The user and password of the next login to the device.</summary>
        void SetCredentials(string stUsername, string stPassword);
        ITaggedServiceWriter CreateService(long lServiceGroup, ushort usServiceId);
        IServiceReader ExecuteService(IServiceWriter service);
        IAsyncResult BeginExecuteService(IServiceWriter service, AsyncCallback callback, object state);
        IServiceReader EndExecuteService(IAsyncResult result);
        void DeleteApplication(string stApplication);
    }

    public interface IOnlineDevice2 : IOnlineDevice
    {
        void GetServiceStatus(IAsyncResult result, out int nTotalItems, out byte byCountInService, out int nNextItem, out int nProgress);
    }

    public interface IOnlineDevice5 : IOnlineDevice2
    {
        /// <summary>The address the device is reached at now.</summary>
        IDeviceAddress GetDeviceAddressInUse();
        /// <summary>Connects unless connected; the connection stays until every token that connected has disconnected.</summary>
        void SharedConnect(object token);
        void SharedDisconnect(object token);
        IFileDownload CreateFileDownload(System.IO.Stream hostStream, string stDeviceFileName);
        IFileUpload CreateFileUpload(System.IO.Stream hostStream, string stDeviceFileName);
        /// <summary>True when the device reported the property at login.</summary>
        bool HasProperty(TargetProperties property);
    }

    public interface IOnlineDevice10 : IOnlineDevice5
    {
        void ReadApplicationList(out string[] names, out ApplicationState[] states);
        /// <summary>Resets the device to its origin: applications and their files are deleted.</summary>
        void ResetOrigin();
        IDirectoryFunctionService CreateDirFunctionService();
    }

    public interface IOnlineDevice11 : IOnlineDevice10
    {
        /// <summary>The identification the device reports, with its name, vendor and version texts.</summary>
        PELTELOR.ElreVia.Core.Device.IDeviceIdentification GetTargetIdent(out string stDeviceName, out string stVendorName, out string stDeviceVersion);
    }

    public interface IOnlineDevice20 : IOnlineDevice11
    {
        void ResetOrigin(ResetOriginConfigurations configurations);
    }

    public interface IOnlineDevice21 : IOnlineDevice20
    {
        ITargetDescription2 TargetDescription { get; }
        void SetTargetDescription(ITargetDescription2 targetDescription);
    }

    public interface IOnlineDevice24 : IOnlineDevice21 { }
}
