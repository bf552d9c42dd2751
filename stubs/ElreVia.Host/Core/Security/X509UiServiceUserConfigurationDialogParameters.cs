// Stand-in for the IDE's parameters of the user configuration dialog (PELTELOR.ElreVia.Core.Security):
// add a user or edit one, with the rules the device's user management sets.
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.Core.Security
{
    public class X509UiServiceUserConfigurationDialogParameters
    {
        public string Caption { get; set; }
        public string ExistingUsername { get; set; }
        public bool IsAddingNewUser { get; set; }
        public bool RequiresOldPassword { get; set; }
        public bool UserMustEnterPassword { get; set; } = true;
        public bool UserCanChangePassword { get; set; } = true;
        public bool UserMustChangePassword { get; set; }
        public bool UserCanChangeFlags { get; set; } = true;
        public string[] Groups { get; set; }
        public IRuntimePasswordPolicy RuntimePasswordPolicy { get; set; }
    }
}
