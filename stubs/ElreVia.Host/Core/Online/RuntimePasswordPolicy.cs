// Stand-in for a device runtime's password policy (PELTELOR.ElreVia.Core.Online), held in memory:
// a minimum length, a minimum of upper-case letters, and the password must not contain the user name.
using System;
using System.Linq;
using System.Text;

namespace PELTELOR.ElreVia.Core.Online
{
    public class RuntimePasswordPolicy : IRuntimePasswordPolicy
    {
        public int MinLength { get; set; } = 8;

        public int MinUppercaseChars { get; set; } = 1;

        public string GetFormattedPasswordPolicy(bool bShort) =>
            string.Format("At least {0} characters, at least {1} upper-case letter(s); not the user name.", MinLength, MinUppercaseChars);

        public bool IsPasswordConformToPolicy(string stPassword, string stUserName, out string stViolationInfo, out int nMinLength, out int nMinUppercaseChars)
        {
            stPassword = stPassword ?? string.Empty;
            nMinLength = MinLength;
            nMinUppercaseChars = MinUppercaseChars;
            var violations = new StringBuilder();
            if (stPassword.Length < MinLength)
                violations.Append(Environment.NewLine + "The password has fewer than " + MinLength + " characters.");
            if (stPassword.Count(char.IsUpper) < MinUppercaseChars)
                violations.Append(Environment.NewLine + "The password has fewer than " + MinUppercaseChars + " upper-case letter(s).");
            if (!string.IsNullOrEmpty(stUserName) && stPassword.IndexOf(stUserName, StringComparison.OrdinalIgnoreCase) >= 0)
                violations.Append(Environment.NewLine + "The password contains the user name.");
            stViolationInfo = violations.ToString();
            return violations.Length == 0;
        }
    }
}
