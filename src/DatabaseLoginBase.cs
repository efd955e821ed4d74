/*
 * Shared base for SQL Server logins managed through SMO. It holds the login name, password and
 * role list taken from a configuration, and it connects to the server lazily. Derived classes
 * create or update the login itself in Create, then call AddRoleMembership. That method checks
 * that every named database exists, creates a database user where needed and adds the login to
 * each server or database role. Server roles receive the FullyQualifiedName, while database users
 * and database roles use the plain Name.
 */
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System;
using System.Data.SqlClient;
using System.Linq;

namespace Security.Configuration
{
    public abstract class DatabaseLoginBase : IDatabaseLogin
    {
        private readonly string _connectionString;
        private Server _server;
        private RoleMembership[] _roleMembership;

        protected abstract string FullyQualifiedName { get; }
        protected abstract Login Login { get; }
        protected abstract LoginType LoginType { get; }

        public abstract void Create(bool updateIfExists);

        protected DatabaseLoginBase(string connectionString, ILoginConfiguration loginConfiguration)
        {
            if(loginConfiguration == null)
            {
                throw new ArgumentNullException("loginConfiguration");
            }

            _connectionString = connectionString;
            Name = loginConfiguration.Name;
            Phrase = loginConfiguration.Phrase;
            RoleMembership = loginConfiguration.RoleMembership;
        }

        /// <summary>
        /// Created on first use and reused for the life of this object, so constructing a login
        /// opens no connection and every later SMO call shares this one ServerConnection.
        /// </summary>
        protected Server Server
        {
            get
            {
                if(_server == null)
                {
                    var serverConnection = new ServerConnection(new SqlConnection(_connectionString));
                    _server = new Server(serverConnection);
                }

                return _server;
            }
        }

        protected string Name
        {
            get;
            private set;
        }
        protected string Phrase
        {
            get;
            private set;
        }
        /// <summary>
        /// Null from the configuration reads back as an empty array, so AddRoleMembership does
        /// nothing for a login without roles.
        /// </summary>
        protected RoleMembership[] RoleMembership
        {
            get
            {
                if(_roleMembership == null)
                {
                    _roleMembership = new RoleMembership[] { };
                }
                return _roleMembership;
            }
            set
            {
                _roleMembership = value;
            }
        }

        protected void AddRoleMembership()
        {
            // All database names are checked before any change is made, so a membership naming a
            // missing database aborts the whole run with nothing applied. Entries with no database
            // name are server roles and are skipped by this check.
            var databaseNameMissing = RoleMembership
                .Where(r => !String.IsNullOrEmpty(r.DatabaseName))
                .Any(role => !Server.Databases.Contains(role.DatabaseName));

            if(databaseNameMissing)
            {
                throw new InvalidOperationException(String.Format("Database name specified within role(s) collection does not exist."));
            }

            // Memberships are applied in array order, so an empty RoleName throws only after the
            // earlier entries have already been applied.
            foreach(var role in RoleMembership)
            {
                if(String.IsNullOrEmpty(role.RoleName))
                {
                    throw new ArgumentNullException("RoleName");
                }

                // After the check above, a null here only means there is no database name, which
                // marks a server role.
                var database = String.IsNullOrEmpty(role.DatabaseName) ? null : Server.Databases[role.DatabaseName];
                if(database == null)
                {
                    AddServerRoleMember(role.RoleName);
                }
                else
                {
                    //DDWTPAIA-3959  Application failed to publish a Windows Record
                    //               Explicitly create the database user for the Login
                    CreateDatabaseUser(database);
                    AddDatabaseRoleMember(database, role.RoleName);
                }
            }
        }

        /// <summary>
        /// Adds a database user named Name and mapped to the login, once per database;
        /// AddDatabaseRoleMember needs that user to exist.
        /// </summary>
        private void CreateDatabaseUser(Database database)
        {
            if(!database.Users.Contains(Name))
            {
                var user = new User(database, Name);
                user.Login = FullyQualifiedName;
                user.Create();
            }
        }

        private void AddDatabaseRoleMember(Database database, string roleName)
        {
            // verify the role exists within the database
            if(!database.Roles.Contains(roleName))
            {
                throw new InvalidOperationException(String.Format("Specified Role name does not exist: '{0}'.", roleName));
            }

            var databaseRole = new DatabaseRole(database, roleName);
            // Members of a database role are database users, so the user name from
            // CreateDatabaseUser is added here, not the fully qualified login name.
            databaseRole.AddMember(Name);
        }

        private void AddServerRoleMember(string serverRoleName)
        {
            // verify the roleName exists
            if(!Server.Roles.Contains(serverRoleName))
            {
                throw new InvalidOperationException(String.Format("Specified Server Role name does not exist: '{0}'.", serverRoleName));
            }

            // Added by the full login name, such as a machine-qualified Windows name.
            Server.Roles[serverRoleName].AddMember(FullyQualifiedName);
        }
    }
}
