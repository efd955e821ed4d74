using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System;
using System.Data.SqlClient;
using System.DirectoryServices.AccountManagement;
using System.Linq;

namespace Security.Configuration.Example
{
    /// <summary>
    /// Does the installer's part: sets up the SQL Server stand-in as an installed server would have it,
    /// calls ProductLoginHelper with the arguments and prints what the stand-ins then hold for the name.
    /// </summary>
    public static class Program
    {
        private const string CONNECTION_STRING = "Data Source=(local);Integrated Security=True";
        private const string BUILTIN_USERS_SID = "S-1-5-32-545";
        private const string USAGE = "Usage: mono example/bin/Debug/net48/Example.exe <sql|windows> <name> <password> <databases> <roles> [serverRoles]";

        public static int Main(string[] args)
        {
            // The sixth argument, the server roles, is optional; without it null goes to the
            // helper.
            if(args.Length < 5)
            {
                Console.WriteLine(USAGE);
                return 1;
            }

            var server = new Server(new ServerConnection(new SqlConnection(CONNECTION_STRING)));
            // The databases must exist before the helper runs, because the tests show the helper
            // throwing InvalidOperationException for a database the server lacks.
            new Database(server, "Sales").Create();
            new Database(server, "Reports").Create();

            try
            {
                // The authentication type is args[0] on the command line but is the helper's
                // fourth argument; name, password, databases and roles follow in their own order.
                var result = new ProductLoginHelper().CreateProductLoginWithServerRoles(CONNECTION_STRING, args[1], args[2], args[0], args[3], args[4], args.Length > 5 ? args[5] : null);
                // A false result comes back rather than an exception when a password fails the
                // policy (for example "weakpass").
                Console.WriteLine(String.Format("CreateProductLoginWithServerRoles returned {0}", result));
            }
            catch(Exception ex)
            {
                // An unknown authentication type (ArgumentException) or a missing database or role
                // (InvalidOperationException) ends here with exit code 1.
                Console.WriteLine(ex.Message);
                return 1;
            }

            PrintLogin(server, args[1]);
            if(String.Equals(args[0], "windows", StringComparison.OrdinalIgnoreCase))
            {
                PrintWindowsAccount(args[1]);
            }
            return 0;
        }

        private static void PrintLogin(Server server, string name)
        {
            // Windows logins are held under MACHINE\name, so the bare name is tried first and then
            // that form; for example "winapp" on machine HOST gives HOST\winapp.
            var login = server.Logins[name] ?? server.Logins[String.Format(@"{0}\{1}", Environment.MachineName, name)];
            if(login == null)
            {
                Console.WriteLine(String.Format("Login: none for '{0}'", name));
                return;
            }

            Console.WriteLine(String.Format("Login: {0} ({1})", login.Name, login.LoginType));
            foreach(var database in server.Databases)
            {
                // Users are matched by the login they map to, because a user's own name can differ
                // from its login, as with user "winapp" for login HOST\winapp.
                foreach(var user in database.Users.Where(user => String.Equals(user.Login, login.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    // Database roles list their members by user name, and server roles (below)
                    // list theirs by login name.
                    var roles = database.Roles.Where(role => role.EnumMembers().Contains(user.Name)).Select(role => role.Name);
                    Console.WriteLine(String.Format("Database {0}: user {1}, roles {2}", database.Name, user.Name, String.Join(", ", roles)));
                }
            }
            var serverRoles = server.Roles.Where(role => role.EnumMemberNames().Contains(login.Name)).Select(role => role.Name);
            Console.WriteLine(String.Format("Server roles: {0}", String.Join(", ", serverRoles)));
        }

        private static void PrintWindowsAccount(string name)
        {
            using(var context = new PrincipalContext(ContextType.Machine))
            {
                var user = UserPrincipal.FindByIdentity(context, name);
                if(user == null)
                {
                    Console.WriteLine(String.Format("Windows account: none for '{0}'", name));
                    return;
                }
                // The builtin Users group is found by its well-known SID, which does not depend on
                // the group's localized name.
                var inUsers = user.IsMemberOf(GroupPrincipal.FindByIdentity(context, BUILTIN_USERS_SID));
                Console.WriteLine(String.Format("Windows account: {0}, in builtin Users: {1}", user.Name, inUsers));
            }
        }
    }
}
