// Stand-in for the IDE's online UI services: keeps the preselected online state that an editor
// opened meanwhile takes over, and tells of logins and logouts of applications (those of the
// online manager, whichever command made them).
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.OnlineUI
{
    [TypeGuid("{5e2d8c41-7f3a-4b9e-a1c6-2d4f6b8e0a13}")]
    public class OnlineUIServices : IOnlineUIServices5
    {
        public OnlineState? PreselectedOnlineState { get; private set; }

        public void BeginPreselectOnlineState(OnlineState onlineState) => PreselectedOnlineState = onlineState;

        public void EndPreselectOnlineState() => PreselectedOnlineState = null;

        private OnlineUIServicesEventHandler _afterLogin;
        private OnlineUIServicesEventHandler _afterLogout;
        private bool _bSubscribed;

        public event OnlineUIServicesEventHandler AfterLogin
        {
            add { Subscribe(); _afterLogin += value; }
            remove { _afterLogin -= value; }
        }

        public event OnlineUIServicesEventHandler AfterLogout
        {
            add { Subscribe(); _afterLogout += value; }
            remove { _afterLogout -= value; }
        }

        private void Subscribe()
        {
            if (_bSubscribed)
                return;
            var onlineMgr = (IOnlineManager)Core.ComponentModel.ComponentModel.Singleton.Resolve(typeof(IOnlineManager), true, true);
            if (onlineMgr == null)
                return;
            _bSubscribed = true;
            onlineMgr.AfterApplicationLogin += (s, e) => _afterLogin?.Invoke(this, new OnlineUIServicesEventArgs(e.GuidApplication));
            onlineMgr.AfterApplicationLogout += (s, e) => _afterLogout?.Invoke(this, new OnlineUIServicesEventArgs(e.GuidApplication));
        }
    }
}
