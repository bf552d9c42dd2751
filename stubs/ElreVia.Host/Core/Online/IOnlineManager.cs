// Stand-in for the IDE's online manager (PELTELOR.ElreVia.Core.Online): hands out the online
// applications and devices; declaration only (part 024's OnlineApplicationManager serves it).
using System;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.Core.Online
{
    public interface IOnlineManager
    {
        /// <summary>The online application for an application object, or null if there is no such object.</summary>
        IOnlineApplication GetApplication(Guid guidApplication);
        /// <summary>The online device for a device object, or null if there is no such object.</summary>
        IOnlineDevice GetOnlineDevice(Guid guidDevice);
        IOnlineVarRef CreateWatch(IVarRef varRef);
        /// <summary>An online device for a device that is not in a project (e.g. picked in the network).</summary>
        IOnlineDevice CreateOnlineDevice(string stTargetName, IDeviceAddress address, Device.IDeviceIdentification deviceIdentification, bool bTemporary);

        event BeforeApplicationLoginEventHandler BeforeApplicationLogin;
        event AfterApplicationLoginEventHandler AfterApplicationLogin;
        event BeforeApplicationLogoutEventHandler BeforeApplicationLogout;
        event AfterApplicationLogoutEventHandler AfterApplicationLogout;
        event BeforeApplicationDownloadEventHandler BeforeApplicationDownload;
        event AfterApplicationDownloadEventHandler AfterApplicationDownload;
        event ApplicationStateChangedEventHandler ApplicationStateChanged;
        event CurrentPositionChangedEventHandler CurrentPositionChanged;
    }

    public interface IOnlineManager3 : IOnlineManager { }

    public interface IOnlineManager11 : IOnlineManager3 { }

    public interface IOnlineManager13 : IOnlineManager11
    {
        /// <summary>True when the device of the application offers the feature.</summary>
        bool CheckOnlineApplicationFeatureSupport(OnlineFeatureEnum feature, IOnlineApplication application);
        /// <summary>The same for the active application of the primary project.</summary>
        bool CheckActiveApplicationFeatureSupport(OnlineFeatureEnum feature);
        /// <summary>Forgets what was known of the features after the primary project changed.</summary>
        void UpdateFeatureSupport(IProject oldProject, IProject newProject);
    }
}
