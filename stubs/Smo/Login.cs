// Stand-in for SMO's Login (Microsoft.SqlServer.Management.Smo): a server login of the stand-in server.
// A SQL login keeps its password, which must meet the password policy; a Windows login keeps none.
using Stubs;
using System;

namespace Microsoft.SqlServer.Management.Smo
{
    public enum LoginType
    {
        WindowsUser,
        SqlLogin
    }

    public class Login : NamedSmoObject
    {
        private string _password;

        public Login(Server parent, string name)
            : base(name)
        {
            Parent = parent;
        }

        public Server Parent
        {
            get;
            private set;
        }
        public LoginType LoginType
        {
            get;
            set;
        }

        public void Create(string password)
        {
            if(LoginType == LoginType.SqlLogin)
            {
                _password = CheckedPassword(password);
            }
            Parent.Logins.Add(this);
        }

        /// <summary>
        /// Acts on the login that the server holds under this name.
        /// </summary>
        public void ChangePassword(string newPassword)
        {
            var login = Parent.Logins[Name];
            if(login == null)
            {
                throw new FailedOperationException(String.Format("Cannot alter the login '{0}', because it does not exist.", Name));
            }
            login._password = CheckedPassword(newPassword);
        }

        internal bool HasPassword(string password)
        {
            return _password != null && _password == password;
        }

        private static string CheckedPassword(string password)
        {
            if(!PasswordPolicy.IsMet(password))
            {
                throw new FailedOperationException("Password validation failed. The password does not meet the operating system policy requirements.");
            }
            return password;
        }
    }
}
