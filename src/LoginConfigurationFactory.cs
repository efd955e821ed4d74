/*
 * Turns authentication type text into a SQL or Windows login configuration, so callers that work
 * with strings get the matching configuration class.
 */
using System;

namespace Security.Configuration
{
    public static class LoginConfigurationFactory
    {
        public static ILoginConfiguration Create(string databaseAuthenticationType, string name, string phrase, RoleMembership[] roleMemberships)
        {
            switch(ParseAuthenticationType(databaseAuthenticationType))
            {
                case DatabaseAuthenticationType.Sql:
                    return new LoginConfiguration(name, phrase, roleMemberships);
                case DatabaseAuthenticationType.Windows:
                    return new WindowsLoginConfiguration(name, phrase, roleMemberships);
                default:
                    return null;
            }
        }

        private static DatabaseAuthenticationType ParseAuthenticationType(string authenticationTypeText)
        {
            DatabaseAuthenticationType authenticationType;
            // Parsing ignores case, so "windows" and "SQL" both match. Enum.TryParse also accepts
            // numeric text: "1" gives Windows, while a number outside the defined values parses
            // and then reaches the default branch, which returns null.
            if(Enum.TryParse<DatabaseAuthenticationType>(authenticationTypeText, true, out authenticationType))
            {
                return authenticationType;
            }
            // Any other text, including null or empty, throws here rather than returning null.
            throw new ArgumentException(String.Format("Provided database authentication type text ('{0}') does not match DatabaseAuthenticationType enum value", authenticationTypeText), "authenticationTypeText");
        }
    }
}
