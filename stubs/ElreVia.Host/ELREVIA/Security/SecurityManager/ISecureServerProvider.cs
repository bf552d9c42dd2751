// Stand-in for the IDE's providers of secure servers of the security manager; none are registered here.
namespace ELREVIA.Security.SecurityManager
{
    public interface ISecureServerProvider
    {
    }
}
