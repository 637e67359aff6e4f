/*
 * Supplies the ReportTemplateTypes collection that a provider offers.
 */
namespace Dravidor.Cooperative.Business
{
    public interface IReportTemplateTypeProvider
    {
        ReportTemplateTypes GetReportTemplateTypes();
    }
}
