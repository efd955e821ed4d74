/*
 * Immutable login settings whose constructors all require a non-empty name. The shorter overloads
 * default to SQL authentication, and the two-argument one leaves RoleMembership null, which
 * DatabaseLoginBase treats as no roles.
 */
using System;

namespace Security.Configuration
{
    public class LoginConfiguration : ILoginConfiguration
    {
        public LoginConfiguration(string name, string phrase,  DatabaseAuthenticationType authenticationType, RoleMembership[] roleMemberships)
        {
            // Null or empty names are rejected, but the password and role array are stored as
            // given, including null.
            if(String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            Name = name;
            Phrase = phrase;
            AuthenticationType = authenticationType;
            RoleMembership = roleMemberships;
        }

        public LoginConfiguration(string name, string phrase, RoleMembership[] roleMemberships)
            : this(name, phrase, DatabaseAuthenticationType.Sql, roleMemberships){}
        public LoginConfiguration(string name, string phrase)
            :this(name, phrase, DatabaseAuthenticationType.Sql, null){}

        public DatabaseAuthenticationType AuthenticationType
        {
            get;
            private set;
        }
        public string Name
        {
            get;
            private set;
        }
        public string Phrase
        {
            get;
            private set;
        }
        public RoleMembership[] RoleMembership
        {
            get;
            private set;
        }
    }
}
