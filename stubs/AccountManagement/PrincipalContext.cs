// Stand-in for System.DirectoryServices.AccountManagement's PrincipalContext. Mono has no such assembly
// and there is no Windows account store here: every machine context shares one in-process store of
// local users and groups, which starts with the builtin Users group.
using System;
using System.Collections.Generic;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine
    }

    public class PrincipalContext : IDisposable
    {
        internal static readonly Dictionary<string, UserPrincipal> Users = new Dictionary<string, UserPrincipal>(StringComparer.OrdinalIgnoreCase);
        internal static readonly List<GroupPrincipal> Groups = new List<GroupPrincipal> { new GroupPrincipal("Users", "S-1-5-32-545") };

        public PrincipalContext(ContextType contextType) { }

        public bool ValidateCredentials(string userName, string password)
        {
            var user = UserPrincipal.FindByIdentity(this, userName);
            return user != null && user.Password == password;
        }

        public void Dispose() { }
    }

    public class PasswordException : Exception
    {
        public PasswordException(string message) : base(message) { }
    }
}
