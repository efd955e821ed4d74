using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System;
using System.Linq;
using System.Data.SqlClient;
using System.DirectoryServices.AccountManagement;
using Xunit;

// The tests share the in-process stand-ins of SQL Server and the Windows account store.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Configuration.Tests
{
    public class ProductLoginHelperTests
    {
        private const string PASSWORD = "Str0ng!pw";
        private const string BUILTIN_USERS_SID = "S-1-5-32-545";

        private readonly ProductLoginHelper _helper = new ProductLoginHelper();

        /// <summary>
        /// Sets up a server of its own for the test, holding the named databases, as an installed
        /// server would have them.
        /// </summary>
        private static string NewServer(string dataSource, params string[] databases)
        {
            // Reusing a data source would hand a test another test's logins, and Database.Create
            // would throw because a database of that name already exists.
            var connectionString = String.Format("Data Source={0};Integrated Security=True", dataSource);
            var server = ServerOf(connectionString);
            foreach(var database in databases)
            {
                new Database(server, database).Create();
            }
            return connectionString;
        }

        private static Server ServerOf(string connectionString)
        {
            // A new Server over the same data source sees the collections that the helper's own
            // Server changed.
            return new Server(new ServerConnection(new SqlConnection(connectionString)));
        }

        private static bool CanConnect(string connectionString, string name, string password)
        {
            var builder = new SqlConnectionStringBuilder(connectionString) { IntegratedSecurity = false, UserID = name, Password = password };
            try
            {
                new ServerConnection(new SqlConnection(builder.ConnectionString)).Connect();
                return true;
            }
            catch(ConnectionFailureException)
            {
                // Only a failed login counts as false; any other exception propagates and fails
                // the test.
                return false;
            }
        }

        private static string MachineName(string name)
        {
            // The form under which the helper's Windows logins are held, as the assertions below
            // expect.
            return String.Format(@"{0}\{1}", Environment.MachineName, name);
        }

        [Fact]
        public void SqlLoginGetsItsDatabaseAndServerRoles()
        {
            var connectionString = NewServer("sql-job", "Sales", "Reports");

            Assert.True(_helper.CreateProductLoginWithServerRoles(connectionString, "app", PASSWORD, "sql", "Sales, Reports", "db_datareader, db_datawriter", "dbcreator, bulkadmin"));

            var server = ServerOf(connectionString);
            Assert.Equal(LoginType.SqlLogin, server.Logins["app"].LoginType);
            Assert.True(CanConnect(connectionString, "app", PASSWORD));
            foreach(var database in new[] { "Sales", "Reports" })
            {
                Assert.Equal("app", server.Databases[database].Users["app"].Login);
                Assert.Contains("app", server.Databases[database].Roles["db_datareader"].EnumMembers().Cast<string>());
                Assert.Contains("app", server.Databases[database].Roles["db_datawriter"].EnumMembers().Cast<string>());
            }
            Assert.Contains("app", server.Roles["dbcreator"].EnumMemberNames().Cast<string>());
            Assert.Contains("app", server.Roles["bulkadmin"].EnumMemberNames().Cast<string>());

            // The test expects the call to succeed on an existing login while the first password
            // still connects, so this method leaves an existing login's password as it was.
            Assert.True(_helper.CreateProductLoginWithServerRoles(connectionString, "app", "0ther!pw", "sql", "Sales", "db_datareader", null));
            Assert.True(CanConnect(connectionString, "app", PASSWORD));
        }

        [Fact]
        public void CreateUpdateChangesAnExistingLoginsPassword()
        {
            var connectionString = NewServer("update-job", "Sales");
            // The result is not checked here; the call only sets up a login whose password the
            // next call changes.
            _helper.CreateProductLogin(connectionString, "app", PASSWORD, "sql", "Sales", "db_datareader");

            Assert.True(_helper.CreateUpdateProductLogin(connectionString, "app", "N3w!pass", "sql", "Sales", "db_datareader"));

            Assert.True(CanConnect(connectionString, "app", "N3w!pass"));
            Assert.False(CanConnect(connectionString, "app", PASSWORD));
        }

        [Fact]
        public void WindowsLoginCreatesTheLocalAccountAndItsLogin()
        {
            var connectionString = NewServer("windows-job", "Sales");

            // A Windows login makes the local account, puts it in the builtin Users group, creates
            // the login as MACHINE\winapp and creates the database user under the bare name.
            Assert.True(_helper.CreateProductLogin(connectionString, "winapp", PASSWORD, "windows", "Sales", "db_datareader"));

            using(var context = new PrincipalContext(ContextType.Machine))
            {
                Assert.True(context.ValidateCredentials("winapp", PASSWORD));
                Assert.True(UserPrincipal.FindByIdentity(context, "winapp").IsMemberOf(GroupPrincipal.FindByIdentity(context, BUILTIN_USERS_SID)));
            }
            var server = ServerOf(connectionString);
            Assert.Equal(LoginType.WindowsUser, server.Logins[MachineName("winapp")].LoginType);
            Assert.Equal(MachineName("winapp"), server.Databases["Sales"].Users["winapp"].Login);
            Assert.Contains("winapp", server.Databases["Sales"].Roles["db_datareader"].EnumMembers().Cast<string>());
        }

        [Fact]
        public void WindowsLoginJoinsServerRolesByItsMachineName()
        {
            var connectionString = NewServer("windows-server-role", "Sales");

            Assert.True(_helper.CreateProductLoginWithServerRoles(connectionString, "rolewin", PASSWORD, "windows", "Sales", "db_datareader", "dbcreator"));

            // The server role holds the login's name, MACHINE\rolewin, not the bare account name.
            Assert.Contains(MachineName("rolewin"), ServerOf(connectionString).Roles["dbcreator"].EnumMemberNames().Cast<string>());
        }

        [Fact]
        public void AddProductLoginMakesTheWindowsLoginWithoutAnAccount()
        {
            var connectionString = NewServer("add-job", "Sales");

            // AddProductLogin creates the Windows login and its database roles but no local
            // account, as the null lookup below checks.
            Assert.True(_helper.AddProductLogin(connectionString, "addapp", PASSWORD, "windows", "Sales", "db_datareader"));

            var server = ServerOf(connectionString);
            Assert.Equal(LoginType.WindowsUser, server.Logins[MachineName("addapp")].LoginType);
            Assert.Contains("addapp", server.Databases["Sales"].Roles["db_datareader"].EnumMembers().Cast<string>());
            using(var context = new PrincipalContext(ContextType.Machine))
            {
                Assert.Null(UserPrincipal.FindByIdentity(context, "addapp"));
            }
        }

        [Fact]
        public void MissingDatabaseThrowsBeforeAnyRoleIsGranted()
        {
            var connectionString = NewServer("missing-database", "Sales");

            // "Archive" does not exist. The list has no space after the comma, so splitting must
            // handle it. The test expects the throw to come before anything is granted, even in
            // Sales or in the server role.
            Assert.Throws<InvalidOperationException>(() => _helper.CreateProductLoginWithServerRoles(connectionString, "app", PASSWORD, "sql", "Sales,Archive", "db_datareader", "dbcreator"));

            var server = ServerOf(connectionString);
            Assert.Empty(server.Databases["Sales"].Users);
            Assert.Empty(server.Roles["dbcreator"].EnumMemberNames().Cast<string>());
        }

        [Fact]
        public void MissingRoleThrows()
        {
            var connectionString = NewServer("missing-role", "Sales");

            Assert.Throws<InvalidOperationException>(() => _helper.CreateProductLogin(connectionString, "app", PASSWORD, "sql", "Sales", "db_nosuchrole"));
        }

        [Fact]
        public void PasswordsThatFailThePolicyAreRefused()
        {
            var connectionString = NewServer("weak-password", "Sales");

            // A weak password gives false rather than an exception, for both SQL and Windows
            // logins.
            Assert.False(_helper.CreateProductLogin(connectionString, "app", "weakpass", "sql", "Sales", "db_datareader"));
            Assert.False(_helper.CreateProductLogin(connectionString, "weakwin", "weakpass", "windows", "Sales", "db_datareader"));

            // Only the SQL login is checked here; the Windows one would have been held as
            // MACHINE\weakwin.
            Assert.False(ServerOf(connectionString).Logins.Contains("app"));
        }

        [Fact]
        public void UnknownAuthenticationTypeThrows()
        {
            var connectionString = NewServer("unknown-type", "Sales");

            // Any authentication type other than sql or windows is expected to throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => _helper.CreateProductLogin(connectionString, "app", PASSWORD, "kerberos", "Sales", "db_datareader"));
        }
    }
}
