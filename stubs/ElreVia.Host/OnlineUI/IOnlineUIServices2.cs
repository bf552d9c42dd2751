// Stand-in for the IDE's online UI services, versions 2 and 5 (PELTELOR.ElreVia.OnlineUI): version 5
// tells when the user logged in to or out of an application.
using System;

namespace PELTELOR.ElreVia.OnlineUI
{
    public interface IOnlineUIServices2 : IOnlineUIServices
    {
    }

    public interface IOnlineUIServices5 : IOnlineUIServices2
    {
        event OnlineUIServicesEventHandler AfterLogin;
        event OnlineUIServicesEventHandler AfterLogout;
    }

    public class OnlineUIServicesEventArgs : EventArgs
    {
        public OnlineUIServicesEventArgs(Guid onlineApplicationGuid) { OnlineApplicationGuid = onlineApplicationGuid; }

        /// <summary>The application logged in to or out of; Guid.Empty for none.</summary>
        public Guid OnlineApplicationGuid { get; }
    }

    public delegate void OnlineUIServicesEventHandler(object sender, OnlineUIServicesEventArgs e);
}
