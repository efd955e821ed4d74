/*
 * Wraps a database login behind IProductLogin. Create delegates to the injected IDatabaseLogin,
 * and the short constructor supplies a SqlDatabaseLogin. The connection string is only validated
 * here; the database login keeps its own copy.
 */
using System;

namespace Security.Configuration
{
    public class ProductLogin : IProductLogin
    {
        public ProductLogin(string connectionString, ILoginConfiguration loginConfiguration, IDatabaseLogin databaseLogin)
        {
            if(String.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }
            if(loginConfiguration == null)
            {
                throw new ArgumentNullException("loginConfiguration");
            }
            if(databaseLogin == null)
            {
                throw new ArgumentNullException("databaseLogin");
            }

            DatabaseLogin = databaseLogin;
            LoginConfiguration = loginConfiguration;
        }

        /// <summary>
        /// The SqlDatabaseLogin is built before the checks in the chained constructor run. No
        /// connection is opened until its Server is first used.
        /// </summary>
        public ProductLogin(string connectionString, ILoginConfiguration loginConfiguration)
            : this(connectionString, loginConfiguration, new SqlDatabaseLogin(connectionString, loginConfiguration)) { }

        public IDatabaseLogin DatabaseLogin
        {
            get;
            private set;
        }
        public ILoginConfiguration LoginConfiguration
        {
            get;
            private set;
        }
        /// <summary>
        /// Virtual so WindowsProductLogin can create the Windows account before the SQL login.
        /// </summary>
        public virtual void Create(bool updateIfExists)
        {
            DatabaseLogin.Create(updateIfExists);
        }
    }
}
