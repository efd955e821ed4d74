/*
 * Pairs a role name with a database name; a null or empty database name marks a server-level role.
 */
namespace Security.Configuration
{
    public class RoleMembership
    {
        public RoleMembership(string roleName, string databaseName)
        {
            RoleName = roleName;
            DatabaseName = databaseName;
        }

        public string RoleName { get; set; }
        public string DatabaseName { get; set; }
    }
}
