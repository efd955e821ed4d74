// Stand-in for SMO's ServerConnection (Microsoft.SqlServer.Management.Common). No SQL Server runs here:
// the connection names, by its Data Source, a server that the stand-in Server keeps in this process.
using System;
using System.Data.SqlClient;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        public ServerConnection(SqlConnection sqlConnection)
        {
            if(sqlConnection == null)
            {
                throw new ArgumentNullException("sqlConnection");
            }
            ConnectionString = sqlConnection.ConnectionString;
        }

        public string ConnectionString
        {
            get;
            private set;
        }

        /// <summary>
        /// Checks the connection string's User ID and Password against the server's SQL logins; a
        /// connection string without a User ID connects as the caller.
        /// </summary>
        public void Connect()
        {
            var builder = new SqlConnectionStringBuilder(ConnectionString);
            if(String.IsNullOrEmpty(builder.UserID))
            {
                return;
            }

            var login = new Smo.Server(this).Logins[builder.UserID];
            if(login == null || !login.HasPassword(builder.Password))
            {
                throw new ConnectionFailureException(String.Format("Login failed for user '{0}'.", builder.UserID));
            }
        }
    }

    public class ConnectionFailureException : Exception
    {
        public ConnectionFailureException(string message) : base(message) { }
    }
}
