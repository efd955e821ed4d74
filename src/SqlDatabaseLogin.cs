/*
 * SQL-authenticated login whose name is used as-is for both the server login and the database
 * users. Create adds the login with its password when it is missing and changes the password only
 * when asked to update an existing login. It then applies role memberships in every case.
 */
using Microsoft.SqlServer.Management.Smo;
using System;
using System.Linq;

namespace Security.Configuration
{
    public class SqlDatabaseLogin : DatabaseLoginBase
    {
        public SqlDatabaseLogin(string connectionString, ILoginConfiguration loginConfiguration)
            :base(connectionString, loginConfiguration) {}
       
        protected override Login Login
        {
            get
            {
                // A fresh Login object is built on each read, named by Name and typed as a SQL
                // login.
                return new Login(Server, Name) { LoginType = LoginType };
            }
        }
        protected override LoginType LoginType
        {
            get
            {
                return LoginType.SqlLogin;
            }
        }
        protected override string FullyQualifiedName
        {
            get
            {
                return Name;
            }
        }

        public override void Create(bool updateIfExists)
        {
            if(!Server.Logins.Contains(Name))
            {
                // An empty password is rejected only where one is needed; an existing login left
                // unchanged accepts it.
                if(String.IsNullOrEmpty(Phrase))
                {
                    throw new InvalidOperationException("Cannot create a SQL User Login with an empty password.");
                }
                Login.Create(Phrase);
            }
            else if(updateIfExists)
            {
                if(String.IsNullOrEmpty(Phrase))
                {
                    throw new InvalidOperationException("Cannot update a SQL User Login with an empty password.");
                }
                Login.ChangePassword(Phrase);
            }

            AddRoleMembership();
        }
    }
}
