// Stand-in for SMO's Database and User (Microsoft.SqlServer.Management.Smo): a database of the stand-in
// server with its users and its fixed database roles.
using System;

namespace Microsoft.SqlServer.Management.Smo
{
    public class Database : NamedSmoObject
    {
        private static readonly string[] FixedRoleNames = { "db_owner", "db_accessadmin", "db_securityadmin", "db_ddladmin", "db_backupoperator", "db_datareader", "db_datawriter", "db_denydatareader", "db_denydatawriter", "public" };

        public Database(Server parent, string name)
            : base(name)
        {
            Parent = parent;
            Users = new SmoCollection<User>();
            Roles = new SmoCollection<DatabaseRole>();
        }

        public Server Parent
        {
            get;
            private set;
        }
        public SmoCollection<User> Users
        {
            get;
            private set;
        }
        public SmoCollection<DatabaseRole> Roles
        {
            get;
            private set;
        }

        /// <summary>
        /// Create only records the database and its fixed roles in the in-process server, whereas
        /// SMO's issues CREATE DATABASE to SQL Server.
        /// </summary>
        public void Create()
        {
            Parent.Databases.Add(this);
            foreach(var roleName in FixedRoleNames)
            {
                Roles.Add(new DatabaseRole(this, roleName));
            }
        }
    }

    public class User : NamedSmoObject
    {
        public User(Database parent, string name)
            : base(name)
        {
            Parent = parent;
        }

        public Database Parent
        {
            get;
            private set;
        }
        /// <summary>
        /// The name of the server login that the user maps to.
        /// </summary>
        public string Login
        {
            get;
            set;
        }

        public void Create()
        {
            if(!Parent.Parent.Logins.Contains(Login))
            {
                throw new FailedOperationException(String.Format("'{0}' is not a valid login or you do not have permission.", Login));
            }
            Parent.Users.Add(this);
        }
    }
}
