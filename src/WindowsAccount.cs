/*
 * Creates or updates a local Windows user account for a Windows-authenticated login, through the
 * machine's principal store. A missing account is created with the configured password, saved and
 * then added to the configured group. An existing account is changed only when updating is
 * requested, and it is not added to the group again.
 */
using System;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;

namespace Security.Configuration
{
    public static class WindowsAccount
    {
        /// <summary>
        /// Returns a new context on each read, so each caller owns the context and disposes it.
        /// </summary>
        private static PrincipalContext MachinePrincipalContext
        {
            get
            {
                return new PrincipalContext(ContextType.Machine);
            }
        }

        public static bool IsRequired(WindowsLoginConfiguration loginConfiguration)
        {
            if(loginConfiguration == null)
            {
                throw new ArgumentNullException("loginConfiguration");
            }

            // Every WindowsLoginConfiguration constructor sets Windows authentication, so this
            // returns true for any non-null argument.
            return loginConfiguration.AuthenticationType == DatabaseAuthenticationType.Windows;
        }

        public static void Create(WindowsLoginConfiguration loginConfiguration, bool updateIfExists)
        {
            if(loginConfiguration == null)
            {
                throw new ArgumentNullException("loginConfiguration");
            }

            using(PrincipalContext ctx = MachinePrincipalContext)
            {
                // If the account already exists
                // Do not create
                var user = UserPrincipal.FindByIdentity(ctx, loginConfiguration.Name);
                // When no account is found, the new principal gets its details and its first save
                // in SetUserInformation. AddUserToGroup looks the user up by name, so it runs only
                // after that save.
                if (user == null)
                {
                    using (var userPrincipal = new UserPrincipal(ctx))
                    {
                        SetUserInformation(loginConfiguration, userPrincipal);
                    }
                    AddUserToGroup(loginConfiguration.Name, loginConfiguration.Group);
                    return;
                }
                user.Dispose();
                if(updateIfExists)
                {
                    // The account is looked up again in the same context, and its password, names
                    // and flags are rewritten.
                    using (var userPrincipal = UserPrincipal.FindByIdentity(ctx, loginConfiguration.Name))
                    {
                        SetUserInformation(loginConfiguration, userPrincipal);
                    }
                }
            }
        }

        private static void SetUserInformation(WindowsLoginConfiguration loginConfiguration, UserPrincipal user)
        {
            // Name, display name and description all receive the login name. The password is set
            // never to expire, and the user cannot change it.
            user.SetPassword(loginConfiguration.Phrase);
            user.DisplayName = loginConfiguration.Name;
            user.Name = loginConfiguration.Name;
            user.Description = loginConfiguration.Name;
            user.UserCannotChangePassword = true;
            user.PasswordNeverExpires = true;
            user.Save();
        }

        private static void AddUserToGroup(string userName, string group)
        {
            // This is required to ensure we don't have ACL issues with reporting
            using(PrincipalContext ctx = MachinePrincipalContext)
            {
                using(var user = UserPrincipal.FindByIdentity(ctx, userName))
                using(var groupUser = GroupPrincipal.FindByIdentity(ctx, group))
                {
                    // Membership is added through the group's underlying directory entry, using
                    // the user's directory path, and then committed.
                    DirectoryEntry underlyingObject = (DirectoryEntry)user.GetUnderlyingObject();
                    DirectoryEntry groupDirectoryEntry = (DirectoryEntry)groupUser.GetUnderlyingObject();
                    groupDirectoryEntry.Invoke("Add", new object[] { underlyingObject.Path });
                    groupDirectoryEntry.CommitChanges();
                }
            }
        }
    }
}
