/*
 * Selects SQL Server or Windows authentication for a login being set up.
 */
namespace Security.Configuration
{
    public enum DatabaseAuthenticationType
    {
        Sql = 0,
        Windows = 1
    }
}
