/*
 * Contract for creating a server login, optionally updating one that already exists.
 */
namespace Security.Configuration
{
    public interface IDatabaseLogin
    {
        void Create(bool updateIfExists);
    }
}
