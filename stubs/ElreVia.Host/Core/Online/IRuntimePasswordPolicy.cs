// Stand-in for the IDE's password policy of a device runtime (PELTELOR.ElreVia.Core.Online): the
// rules a new user password must keep, and their text.
namespace PELTELOR.ElreVia.Core.Online
{
    public interface IRuntimePasswordPolicy
    {
        string GetFormattedPasswordPolicy(bool bShort);

        bool IsPasswordConformToPolicy(string stPassword, string stUserName, out string stViolationInfo, out int nMinLength, out int nMinUppercaseChars);
    }
}
