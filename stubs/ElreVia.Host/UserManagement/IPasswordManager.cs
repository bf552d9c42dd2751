// Stand-in for the IDE's password manager (PELTELOR.ElreVia.UserManagement): stored credentials
// (user and password per subject, e.g. a device login) protected by a master password. An empty
// master password means that none is set yet. "Instance provided" stores are kept by the
// installation itself and need no master password.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.UserManagement
{
    public interface IPasswordManager
    {
        bool CheckMasterPassword(string stMasterPassword);
        void ChangeMasterPassword(string stOldMasterPassword, string stNewMasterPassword);
        void Clear();
        IEnumerable<string> GetSubjects();
        IEnumerable<string> GetUsers(string stSubject);
        /// <summary>The stored password, or null when the master password is wrong or there is none.</summary>
        string GetPassword(string stSubject, string stUserName, string stMasterPassword);
        void SetPassword(string stSubject, string stUserName, string stPassword, string stMasterPassword);
        void RemovePassword(string stSubject, string stUserName, string stMasterPassword);
        bool IsPasswordInstanceProvided();
        string GetPasswordInstanceProvided(string stSubject, string stUserName);
        void SetPasswordInstanceProvided(string stSubject, string stUserName, string stPassword);
    }
}
