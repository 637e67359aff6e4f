/*
 * Integer kinds of mapped entity, numbered from one for Project to five for Contact.
 */
namespace Dravidor.Cooperative.Business
{
    public enum IdentityMapType
    {
        Project = 1,
        Job = 2,
        Drawing = 3,
        Model = 4,
        Contact = 5
    }
}
