// Stand-in for the IDE's password manager host (PELTELOR.ElreVia.UserManagement): a login dialog that
// offers the password manager (the online UI's login dialog); declaration only.
using System.Windows.Forms;

namespace PELTELOR.ElreVia.UserManagement
{
    /// <summary>
    /// A login dialog that offers the password manager: its subject (whose credentials it asks for),
    /// its user and password boxes and the button that opens the credential menu.
    /// </summary>
    public interface IPasswordManagerHost
    {
        string Subject { get; }

        Form Dialog { get; }

        TextBox UserNameTextBox { get; }

        TextBox PasswordTextBox { get; }

        Button PasswordManagerButton { get; }
    }
}
