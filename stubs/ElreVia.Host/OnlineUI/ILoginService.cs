// Stand-in for the IDE's login service with the login windows (PELTELOR.ElreVia.OnlineUI); declaration only.
namespace PELTELOR.ElreVia.OnlineUI
{
    public interface ILoginService
    {
    }
}
