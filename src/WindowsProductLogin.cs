/*
 * Product login for Windows authentication that makes sure the local Windows account exists before
 * the SQL Server login is created for it.
 */
using System;

namespace Security.Configuration
{
    public class WindowsProductLogin : ProductLogin
    {
        public WindowsProductLogin(string connectionString, ILoginConfiguration loginConfiguration, IDatabaseLogin databaseLogin)
            : base(connectionString, loginConfiguration, databaseLogin)
        {
            if(loginConfiguration == null)
            {
                throw new ArgumentNullException("loginConfiguration");
            }

            // Any configuration that is not a WindowsLoginConfiguration throws
            // InvalidCastException here.
            WindowsLoginConfiguration = (WindowsLoginConfiguration)loginConfiguration;

            // Defaults to false; ProductLoginFactory sets it after construction from its
            // windowsAccountExists argument.
            WindowsAccountExists = false;
        }

        public WindowsProductLogin(string connectionString, ILoginConfiguration loginConfiguration)
            : this(connectionString, loginConfiguration, new WindowsDatabaseLogin(connectionString, loginConfiguration)) { }

        public WindowsLoginConfiguration WindowsLoginConfiguration
        {
            get;
            private set;
        }

        public bool WindowsAccountExists
        {
            get;
            set;
        }

        public override void Create(bool updateIfExists)
        {
            // The Windows account is created first because SQL Server can only create a login for
            // a Windows account that already exists. Setting WindowsAccountExists skips this step.
            if(!WindowsAccountExists && WindowsAccount.IsRequired(WindowsLoginConfiguration))
            {
                WindowsAccount.Create(WindowsLoginConfiguration, updateIfExists);
            }
            base.Create(updateIfExists);
        }
    }
}
