/*
 * Picks the product login class that matches the configuration's exact runtime type, and returns
 * null for any other type.
 */
namespace Security.Configuration
{
    public static class ProductLoginFactory
    {
        public static ProductLogin Create(string connectionString, ILoginConfiguration loginConfiguration)
        {
            return Create(connectionString, loginConfiguration, false);
        }
        public static ProductLogin Create(string connectionString, ILoginConfiguration loginConfiguration, bool windowsAccountExists)
        {
            // Exact type comparison matters here: WindowsLoginConfiguration derives from
            // LoginConfiguration, so an is-test would send Windows configurations down the SQL
            // branch.
            if (loginConfiguration.GetType() == typeof(LoginConfiguration))
            {
                return new ProductLogin(connectionString, loginConfiguration);
            }
            if (loginConfiguration.GetType() == typeof(WindowsLoginConfiguration))
            {
                return new WindowsProductLogin(connectionString, loginConfiguration) { WindowsAccountExists = windowsAccountExists };
            }
            return null;
        }
    }
}
