// Stand-in for the IDE's password-policy control (ELREVIA.SecurityWin): a small control beside a
// password box that shows how strong the password is and whether it may be used.
using System.Windows.Forms;

namespace ELREVIA.SecurityWin
{
    public interface IPasswordPolicyUIControl
    {
        Control Control { get; }

        /// <summary>Shows the password's strength; true when the password may be used.</summary>
        bool IsValidPasswordAndUpdateControl(string stPassword);
    }

    public interface IPasswordPolicyUIControlFactory
    {
        IPasswordPolicyUIControl Create();
    }
}
