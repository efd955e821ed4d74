// Stand-in for SMO's Server (Microsoft.SqlServer.Management.Smo), which here is the SQL Server itself:
// one server per Data Source, kept for the life of the process.
using Microsoft.SqlServer.Management.Common;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Microsoft.SqlServer.Management.Smo
{
    public class Server
    {
        private static readonly string[] FixedRoleNames = { "sysadmin", "serveradmin", "securityadmin", "processadmin", "setupadmin", "bulkadmin", "diskadmin", "dbcreator", "public" };
        private static readonly Dictionary<string, Server> Servers = new Dictionary<string, Server>(StringComparer.OrdinalIgnoreCase);

        public Server(ServerConnection serverConnection)
        {
            if(serverConnection == null)
            {
                throw new ArgumentNullException("serverConnection");
            }

            var dataSource = new SqlConnectionStringBuilder(serverConnection.ConnectionString).DataSource;
            lock(Servers)
            {
                Server first;
                if(!Servers.TryGetValue(dataSource, out first))
                {
                    first = this;
                    Logins = new SmoCollection<Login>();
                    Databases = new SmoCollection<Database>();
                    Roles = new SmoCollection<ServerRole>();
                    foreach(var roleName in FixedRoleNames)
                    {
                        Roles.Add(new ServerRole(this, roleName));
                    }
                    Servers.Add(dataSource, this);
                }

                // Every Server built for the same Data Source shares these three collections, so a
                // later Server sees what an earlier one created; separate SMO Server objects
                // instead each query the live instance.
                Logins = first.Logins;
                Databases = first.Databases;
                Roles = first.Roles;
            }
        }

        public SmoCollection<Login> Logins
        {
            get;
            private set;
        }
        public SmoCollection<Database> Databases
        {
            get;
            private set;
        }
        public SmoCollection<ServerRole> Roles
        {
            get;
            private set;
        }
    }
}
