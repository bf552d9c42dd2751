// Stand-in for the IDE's current user with X509 certificates (PELTELOR.ElreVia.Core.Security).
namespace PELTELOR.ElreVia.Core.Security
{
    public interface IX509CurrentUser2
    {
        string CryptoThumbprint { get; }
        string SignatureThumbprint { get; }
    }

    public interface IX509CurrentUser3 : IX509CurrentUser2
    {
        string TimestampServer { get; }
    }
}
