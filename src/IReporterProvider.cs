/*
 * Supplies a Reporters collection so callers can find the available reporters.
 */
namespace Dravidor.Cooperative.Business
{
    public interface IReporterProvider
    {
        Reporters GetReporters();
    }
}
