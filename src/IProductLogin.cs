/*
 * Contract for setting up a product login, optionally updating existing ones.
 */
namespace Security.Configuration
{
    public interface IProductLogin
    {
        void Create(bool updateIfExists);
    }
}
