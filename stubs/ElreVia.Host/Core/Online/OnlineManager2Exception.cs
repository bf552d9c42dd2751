// Stand-in for the IDE's online exception with an error code (PELTELOR.ElreVia.Core.Online).
namespace PELTELOR.ElreVia.Core.Online
{
    public class OnlineManager2Exception : OnlineManagerException
    {
        public OnlineManager2Exception(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }
}
