// Stand-in for the IDE's exception for a service on an application that is not logged in
// (PELTELOR.ElreVia.Core.Online).
namespace PELTELOR.ElreVia.Core.Online
{
    public class ApplicationNotLoggedInException : OnlineManagerException
    {
        public ApplicationNotLoggedInException(string message) : base(message) { }
    }
}
