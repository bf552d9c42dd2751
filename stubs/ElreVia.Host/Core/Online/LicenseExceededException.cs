// Stand-in for the IDE's exception for a device that refuses code beyond its licence
// (PELTELOR.ElreVia.Core.Online).
namespace PELTELOR.ElreVia.Core.Online
{
    public class LicenseExceededException : OnlineManagerException
    {
        public LicenseExceededException(string message) : base(message) { }
    }
}
