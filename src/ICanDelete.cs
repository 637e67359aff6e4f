/*
 * Lets a type refuse to delete a business object and give the reason.
 */
namespace Dravidor.Cooperative.Business
{
    public interface ICanDelete
    {
        bool CanDelete(object businessObject, out string reason);
    }
}
