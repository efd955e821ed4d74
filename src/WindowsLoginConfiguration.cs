/*
 * Login settings fixed to Windows authentication, adding a description, a domain and a Windows
 * group. Each of the three falls back when null or empty: the description to the login name, the
 * domain to the machine name and the group to the SID text of the built-in Users group. The
 * fallback is stored on first read, so later reads return it directly.
 */
using System;
using System.Security.Principal;

namespace Security.Configuration
{
    public class WindowsLoginConfiguration : LoginConfiguration
    {
        private string _description;
        private string _domain;
        private string _group;

        /// <summary>
        /// All overloads chain to this constructor, and it passes Windows authentication to the
        /// base, so AuthenticationType is never SQL for this class.
        /// </summary>
        public WindowsLoginConfiguration(string name, string phrase, RoleMembership[] roleMemberships, string group, string domain, string description)
            : base(name, phrase, DatabaseAuthenticationType.Windows, roleMemberships)
        {
            Description = description;
            Domain = domain;
            Group = group;
        }
        public WindowsLoginConfiguration(string name, string phrase, RoleMembership[] roleMemberships, string group)
            : this(name, phrase, roleMemberships, group, null, null) { }
        public WindowsLoginConfiguration(string name, string phrase, RoleMembership[] roleMemberships)
            : this(name, phrase, roleMemberships, null, null, null) { }
        public WindowsLoginConfiguration(string name, string phrase, string group)
            : this(name, phrase, null, group, null, null) { }
        public WindowsLoginConfiguration(string name, string phrase)
            : this(name, phrase, null, null, null, null) { }

        public string Description
        {
            get
            {
                if(string.IsNullOrEmpty(_description))
                {
                    _description = this.Name;
                }

                return _description;
            }
            private set
            {
                _description = value;
            }
        }
        public string Domain
        {
            get
            {
                if(string.IsNullOrEmpty(_domain))
                {
                    _domain = Environment.MachineName;
                }

                return _domain;
            }
            private set
            {
                _domain = value;
            }
        }

        public string Group
        {
            get
            {
                if(string.IsNullOrEmpty(_group))
                {
                    // The group is kept as SID text, which WindowsAccount passes to
                    // GroupPrincipal.FindByIdentity, so the lookup does not depend on the group's
                    // display name.
                    var sid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                    _group = sid.Value;
                }

                return _group;
            }
            private set
            {
                _group = value;
            }
        }
    }
}
