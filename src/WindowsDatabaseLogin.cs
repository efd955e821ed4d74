using Microsoft.SqlServer.Management.Smo;
using System;
using System.Linq;

namespace Security.Configuration
{
    public class WindowsDatabaseLogin : DatabaseLoginBase
    {
        private const string WINDOWS_LOGIN_FORMAT = "{0}\\{1}";

        public WindowsDatabaseLogin(string connectionString, ILoginConfiguration loginConfiguration)
            : base(connectionString, loginConfiguration) { }

        public override void Create(bool updateIfExists)
        {
            // If the underlying user exists
            // update the password for the 
            // underlying Windows Login
            if (updateIfExists)
            {
                // The Windows password is reset only when the login already exists; a missing
                // login skips straight to creation below.
                if (Server.Logins.Contains(FullyQualifiedName))
                {
                    if (String.IsNullOrEmpty(Phrase))
                    {
                        throw new InvalidOperationException("Cannot update a Windows User Authentication with an empty password.");
                    }

                    var winUtilities = new Installer.InstallTools.WinUtilities();
                    winUtilities.CreateUpdateWindowsUser(Name, Phrase, false);
                }
            }

            if (!Server.Logins.Contains(FullyQualifiedName))
            {
                // A password is required for creation even though the login is
                // Windows-authenticated.
                if(String.IsNullOrEmpty(Phrase))
                {
                    throw new InvalidOperationException("Cannot create a Windows User SQL Login with an empty password.");
                }
                Login.Create(Phrase);
            }

            AddRoleMembership();
        }

        protected override Login Login
        {
            get
            {
                return new Login(Server, FullyQualifiedName) { LoginType = LoginType };
            }
        }
        protected override LoginType LoginType
        {
            get
            {
                return LoginType.WindowsUser;
            }
        }
        protected override string FullyQualifiedName
        {
            get
            {
                // A name without a backslash is qualified with this machine's name: "svc" becomes
                // "HOST\svc" on a machine called HOST, while "CORP\svc" is kept as it is.
                if(!Name.Contains(@"\"))
                {
                    return string.Format(WINDOWS_LOGIN_FORMAT, Environment.MachineName, Name);
                }
                return Name;
            }
        }
    }
}
