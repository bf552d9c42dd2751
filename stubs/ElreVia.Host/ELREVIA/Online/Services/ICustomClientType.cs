// Stand-in for the gateway library's driver that names its own client type at session creation
// (ELREVIA.Online.Services); declaration only.
namespace ELREVIA.Online.Services
{
    public interface ICustomClientType
    {
        uint CustomClientType { get; }
    }
}
