// Stand-in for System.DirectoryServices.AccountManagement's Principal, UserPrincipal and GroupPrincipal:
// the local users and groups of the in-process store that PrincipalContext holds.
using Stubs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public abstract class Principal : IDisposable
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// The WinNT directory entry of the principal, whose Path is WinNT://MACHINE/name.
        /// </summary>
        public object GetUnderlyingObject()
        {
            return new DirectoryEntry(String.Format("WinNT://{0}/{1}", Environment.MachineName, Name), this as GroupPrincipal);
        }

        public bool IsMemberOf(GroupPrincipal group)
        {
            return group.HasMember(Name);
        }

        /// <summary>
        /// Does nothing in this stub; the library's Dispose releases the underlying directory
        /// objects.
        /// </summary>
        public void Dispose() { }
    }

    public class UserPrincipal : Principal
    {
        /// <summary>
        /// The context is ignored here, and every user goes into the one static store, whereas the
        /// library binds the principal to the given context.
        /// </summary>
        public UserPrincipal(PrincipalContext context) { }

        internal string Password { get; private set; }
        public bool UserCannotChangePassword { get; set; }
        public bool PasswordNeverExpires { get; set; }

        public void SetPassword(string newPassword)
        {
            if(!PasswordPolicy.IsMet(newPassword))
            {
                throw new PasswordException("The password does not meet the password policy requirements.");
            }
            Password = newPassword;
        }

        public void Save()
        {
            PrincipalContext.Users[Name] = this;
        }

        /// <summary>
        /// Null when the store has no user of that name.
        /// </summary>
        public static UserPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            UserPrincipal user;
            return identityValue != null && PrincipalContext.Users.TryGetValue(identityValue, out user) ? user : null;
        }
    }

    public class GroupPrincipal : Principal
    {
        private readonly List<string> _memberNames = new List<string>();
        private readonly string _sid;

        internal GroupPrincipal(string name, string sid)
        {
            Name = name;
            _sid = sid;
        }

        /// <summary>
        /// Finds the group by name or by SID; null when there is none.
        /// </summary>
        public static GroupPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            return PrincipalContext.Groups.FirstOrDefault(group =>
                String.Equals(group.Name, identityValue, StringComparison.OrdinalIgnoreCase) ||
                String.Equals(group._sid, identityValue, StringComparison.OrdinalIgnoreCase));
        }

        internal void AddMember(string userName)
        {
            if(UserPrincipal.FindByIdentity(null, userName) == null)
            {
                throw new InvalidOperationException(String.Format("The user '{0}' does not exist.", userName));
            }
            if(!HasMember(userName))
            {
                _memberNames.Add(userName);
            }
        }

        internal bool HasMember(string userName)
        {
            return _memberNames.Contains(userName, StringComparer.OrdinalIgnoreCase);
        }
    }
}
