// Stand-in for the IDE's password-policy control (ELREVIA.SecurityWin): a label that rates the
// password (weak below 8 characters, strong with 12 or more and letters, digits and other signs);
// any password that is not empty may be used (the device's own policy decides the rest).
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;

namespace ELREVIA.SecurityWin
{
    [TypeGuid("{9a5e3f12-6c48-4b07-8d2e-1f0b7c4a6e93}")]
    public class PasswordPolicyUIControlFactory : IPasswordPolicyUIControlFactory
    {
        public IPasswordPolicyUIControl Create() => new StrengthControl();

        /// <summary>The control is itself the policy control (the dialogs look for it among their controls).</summary>
        private class StrengthControl : Label, IPasswordPolicyUIControl
        {
            public StrengthControl()
            {
                Dock = DockStyle.Fill;
                TextAlign = ContentAlignment.MiddleLeft;
            }

            public Control Control => this;

            public bool IsValidPasswordAndUpdateControl(string stPassword)
            {
                stPassword = stPassword ?? string.Empty;
                int kinds = new[] { stPassword.Any(char.IsLetter), stPassword.Any(char.IsDigit), stPassword.Any(c => !char.IsLetterOrDigit(c)) }.Count(b => b);
                string strength = stPassword.Length == 0 ? string.Empty : stPassword.Length < 8 ? "weak" : stPassword.Length >= 12 && kinds == 3 ? "strong" : "medium";
                Text = strength;
                ForeColor = strength == "weak" ? Color.Red : strength == "strong" ? Color.Green : Color.DarkOrange;
                return stPassword.Length > 0;
            }
        }
    }
}
