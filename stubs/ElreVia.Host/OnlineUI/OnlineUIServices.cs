// Stand-in for the IDE's online UI services: keeps the preselected online state that an editor
// opened meanwhile takes over.
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.OnlineUI
{
    [TypeGuid("{5e2d8c41-7f3a-4b9e-a1c6-2d4f6b8e0a13}")]
    public class OnlineUIServices : IOnlineUIServices
    {
        public OnlineState? PreselectedOnlineState { get; private set; }

        public void BeginPreselectOnlineState(OnlineState onlineState) => PreselectedOnlineState = onlineState;

        public void EndPreselectOnlineState() => PreselectedOnlineState = null;
    }
}
