/*
 * String-driven entry points for creating product logins. Each public method parses
 * comma-separated database, role and server-role lists into RoleMembership objects, picks a SQL or
 * Windows configuration from the authentication type text, builds the matching product login and
 * calls Create with or without updating. The methods log the exception types they catch and return
 * false; every other exception reaches the caller. The WithServerRoles methods catch SMO
 * FailedOperationException, the two methods wrapping them add PasswordException, and
 * AddProductLogin catches only PasswordException.
 */
using System;
using System.Linq;

namespace Security.Configuration
{
    public class ProductLoginHelper
    {
        private const char DELIMITER = ',';

        public ProductLoginHelper()
        {
        }

        public bool CreateProductLoginWithServerRoles(string connectionString, string name, string phrase, string databaseAuthenticationType, string databases, string roles, string serverRoles)
        {
            try
            {
                var productLogin = ConfigureProductLogin(connectionString, name, phrase, databaseAuthenticationType, databases, roles, serverRoles);
                // False leaves an existing login's password as it is; role memberships are still
                // added.
                productLogin.Create(false);
            }
            catch (Microsoft.SqlServer.Management.Smo.FailedOperationException ex)
            {
                Installer.InstallerUtil.GlobalLog.Log(Installer.InstallerUtil.GlobalLog.LogLevel.Error, string.Format("Exception in CreateProductLoginWithServerRoles: \r\n{0}", ex));
                return false;
            }

            return true;
        }

        public bool CreateUpdateProductLoginWithServerRoles(string connectionString, string name, string phrase, string databaseAuthenticationType, string databases, string roles, string serverRoles)
        {
            try
            {
                var productLogin = ConfigureProductLogin(connectionString, name, phrase, databaseAuthenticationType, databases, roles, serverRoles);
                // True resets the password of an existing login before roles are added. Under
                // Windows authentication it also resets the password of the Windows account.
                productLogin.Create(true);
            }
            catch (Microsoft.SqlServer.Management.Smo.FailedOperationException ex)
            {
                Installer.InstallerUtil.GlobalLog.Log(Installer.InstallerUtil.GlobalLog.LogLevel.Error, string.Format("Exception in CreateUpdateProductLoginWithServerRoles: \r\n{0}", ex));
                return false;
            }

            return true;
        }

        // Not deleting existing user roles.
        public bool CreateProductLogin(string connectionString, string name, string phrase, string databaseAuthenticationType, string databases, string roles)
        {
            try
            {
                // Null server roles means only database role memberships are built. A
                // FailedOperationException is caught and logged inside the called method, so only
                // PasswordException reaches this catch.
                return CreateProductLoginWithServerRoles(connectionString, name, phrase, databaseAuthenticationType, databases, roles, null);
            }
            catch (System.DirectoryServices.AccountManagement.PasswordException ex)
            {
                Installer.InstallerUtil.GlobalLog.Log(Installer.InstallerUtil.GlobalLog.LogLevel.Error, string.Format("Exception in CreateProductLogin: \r\n{0}", ex));
                return false;
            }
        }

        public bool CreateUpdateProductLogin(string connectionString, string name, string phrase, string databaseAuthenticationType, string databases, string roles)
        {
            try
            {
                return CreateUpdateProductLoginWithServerRoles(connectionString, name, phrase, databaseAuthenticationType, databases, roles, null);
            }
            catch (System.DirectoryServices.AccountManagement.PasswordException ex)
            {
                Installer.InstallerUtil.GlobalLog.Log(Installer.InstallerUtil.GlobalLog.LogLevel.Error, string.Format("Exception in CreateUpdateProductLogin: \r\n{0}", ex));
                return false;
            }
        }

        public bool AddProductLogin(string connectionString, string name, string phrase, string databaseAuthenticationType, string databases, string roles)
        {
            try
            {
                // The trailing true marks the Windows account as existing, so WindowsProductLogin
                // skips creating or updating it and handles only the SQL login and roles. The flag
                // has no effect for SQL authentication.
                var productLogin = ConfigureProductLogin(connectionString, name, phrase, databaseAuthenticationType, databases, roles, null, true);
                productLogin.Create(false);
            }
            catch (System.DirectoryServices.AccountManagement.PasswordException ex)
            {
                Installer.InstallerUtil.GlobalLog.Log(Installer.InstallerUtil.GlobalLog.LogLevel.Error, string.Format("Exception in AddProductLogin: \r\n{0}", ex));
                return false;
            }

            return true;
        }

        /// <summary>
        /// The optional flag reaches only WindowsProductLogin. The authentication type text must
        /// parse, or LoginConfigurationFactory throws ArgumentException.
        /// </summary>
        private static IProductLogin ConfigureProductLogin(string connectionString, string name, string phrase, string databaseAuthenticationType, string databases, string roles, string serverRoles, bool windowsAccountExists = false)
        {
            var roleMemberships = CreateRoleMemberships(databases, roles, serverRoles);
            var loginConfiguration = LoginConfigurationFactory.Create(databaseAuthenticationType, name, phrase, roleMemberships);

            return ProductLoginFactory.Create(connectionString, loginConfiguration, windowsAccountExists);
        }

        /// <summary>
        /// Creates an array of RoleMembership
        /// </summary>
        /// <param name="databasesText">Delimited text of underlying databases names 'db1, db2, db3'</param>
        /// <param name="rolesText">Delimited text of role names 'r1, r2, r3'</param>
        /// <returns>An array of RoleMembership</returns>
        private static RoleMembership[] CreateRoleMemberships(string databasesText, string rolesText, string serverRolesText)
        {
            // Database memberships come first, so AddRoleMembership applies them before the server
            // roles.
            var databaseRoleMemberships = CreateDatabaseRoleMemberships(databasesText, rolesText);
            var serverRoleMemberships = CreateServerRoleMemberships(serverRolesText);

            return databaseRoleMemberships.Concat(serverRoleMemberships).ToArray();
        }

        private static RoleMembership[] CreateServerRoleMemberships(string serverRolesText)
        {
            // Entries are trimmed, so "sysadmin, dbcreator" yields "dbcreator".
            string[] serverRoles = string.IsNullOrEmpty(serverRolesText) ? new string[] { } : serverRolesText.Split(DELIMITER).Select(entry => entry.Trim()).ToArray();

            // Each entry becomes a membership with a null database name, which AddRoleMembership
            // treats as a server role. Null or empty text gives no memberships.
            return serverRoles.Select(
                serverRole => new RoleMembership(serverRole, null)
                ).ToArray();
        }

        private static RoleMembership[] CreateDatabaseRoleMemberships(string databasesText, string rolesText)
        {
            // Database names are required even when only server roles are wanted; null or empty
            // text throws.
            if(string.IsNullOrEmpty(databasesText))
            {
                throw new ArgumentNullException("databasesText");
            }

            // Whitespace around each entry is trimmed, so "db1, db2" gives "db1" and "db2".
            string[] databases = databasesText.Split(DELIMITER).Select(entry => entry.Trim()).ToArray();
            string[] roles = string.IsNullOrEmpty(rolesText) ? new string[databases.Length] : rolesText.Split(DELIMITER).Select(entry => entry.Trim()).ToArray();

            // Every role is paired with every database. Databases "db1, db2" with roles "r1, r2"
            // give four memberships: r1 and r2 in db1, then r1 and r2 in db2.
            return databases.SelectMany(
                database => roles,
                (database, role) => new RoleMembership(role, database)
                ).ToArray();
        }
    }
}
