// Stand-in for the IDE's exception for an application the device could not take
// (PELTELOR.ElreVia.Core.Online).
namespace PELTELOR.ElreVia.Core.Online
{
    public class AppInvalidException : OnlineManagerException
    {
        public AppInvalidException(string message, string stApplicationName) : base(message)
        {
            ApplicationName = stApplicationName;
        }

        public string ApplicationName { get; }
    }
}
