// Stand-in for the IDE's interface of views that can show an online instance.
namespace PELTELOR.ElreVia.OnlineUI
{
    public interface IHasOnlineMode
    {
        OnlineState OnlineState { get; }
    }
}
