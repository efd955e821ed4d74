/*
 * Read-only settings describing one login: authentication type, name, password text and role
 * memberships.
 */
namespace Security.Configuration
{
    public interface ILoginConfiguration
    {
        DatabaseAuthenticationType AuthenticationType { get; }
        string Name { get; }
        string Phrase { get; }
        RoleMembership[] RoleMembership { get; }
    }
}
