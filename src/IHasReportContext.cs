/*
 * Exposes the ReportContext that an object supplies for reporting.
 */
namespace Dravidor.Cooperative.Business
{
    public interface IHasReportContext
    {
        ReportContext ReportContext { get; }
    }
}
