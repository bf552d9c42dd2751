// Stand-in for the IDE's password manager (PELTELOR.ElreVia.UserManagement): the store is kept in
// memory for the run (no file, no operating-system store, so never "instance provided"); reading or
// writing a password needs the master password.
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.UserManagement
{
    [TypeGuid("{4d2c9e61-0b7a-4f38-a5e2-8c1f6d3b9a07}")]
    public class PasswordManager : IPasswordManager
    {
        private static readonly object s_lock = new object();
        private static string s_stMasterPassword = string.Empty;
        private static readonly Dictionary<string, Dictionary<string, string>> s_store = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public bool CheckMasterPassword(string stMasterPassword)
        {
            lock (s_lock)
                return string.Equals(s_stMasterPassword, stMasterPassword ?? string.Empty, StringComparison.Ordinal);
        }

        public void ChangeMasterPassword(string stOldMasterPassword, string stNewMasterPassword)
        {
            lock (s_lock)
            {
                Check(stOldMasterPassword);
                s_stMasterPassword = stNewMasterPassword ?? string.Empty;
            }
        }

        /// <summary>Forgets every credential and the master password.</summary>
        public void Clear()
        {
            lock (s_lock)
            {
                s_store.Clear();
                s_stMasterPassword = string.Empty;
            }
        }

        public IEnumerable<string> GetSubjects()
        {
            lock (s_lock)
                return s_store.Where(s => s.Value.Count > 0).Select(s => s.Key).ToList();
        }

        public IEnumerable<string> GetUsers(string stSubject)
        {
            lock (s_lock)
                return stSubject != null && s_store.TryGetValue(stSubject, out var users) ? users.Keys.ToList() : new List<string>();
        }

        public string GetPassword(string stSubject, string stUserName, string stMasterPassword)
        {
            lock (s_lock)
            {
                if (!CheckMasterPassword(stMasterPassword) || stSubject == null || !s_store.TryGetValue(stSubject, out var users))
                    return null;
                return users.TryGetValue(stUserName ?? string.Empty, out string stPassword) ? stPassword : null;
            }
        }

        public void SetPassword(string stSubject, string stUserName, string stPassword, string stMasterPassword)
        {
            lock (s_lock)
            {
                Check(stMasterPassword);
                if (!s_store.TryGetValue(stSubject, out var users))
                    s_store[stSubject] = users = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                users[stUserName] = stPassword ?? string.Empty;
            }
        }

        public void RemovePassword(string stSubject, string stUserName, string stMasterPassword)
        {
            lock (s_lock)
            {
                Check(stMasterPassword);
                if (s_store.TryGetValue(stSubject, out var users))
                    users.Remove(stUserName);
            }
        }

        public bool IsPasswordInstanceProvided() => false;

        public string GetPasswordInstanceProvided(string stSubject, string stUserName) => throw new InvalidOperationException("The password store is not provided by the installation.");

        public void SetPasswordInstanceProvided(string stSubject, string stUserName, string stPassword) => throw new InvalidOperationException("The password store is not provided by the installation.");

        private void Check(string stMasterPassword)
        {
            if (!CheckMasterPassword(stMasterPassword))
                throw new UnauthorizedAccessException("The master password is wrong.");
        }
    }
}
