// Stand-in for the IDE's online UI services.
namespace PELTELOR.ElreVia.OnlineUI
{
    public interface IOnlineUIServices
    {
        void BeginPreselectOnlineState(OnlineState onlineState);
        void EndPreselectOnlineState();
    }
}
