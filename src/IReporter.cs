/*
 * A reporter lists the report contexts for a project, checks whether a template type key applies
 * to a context, and creates a report into a named file.
 */
using System;

namespace Dravidor.Cooperative.Business
{
    public interface IReporter
    {
        Boolean CanCreateReport(Int32 reportTemplateTypeKey, ReportContext context);
        void CreateReport(ReportContext context, String fileName, ReportTemplate reportTemplate);
        ReportContexts GetReportContexts(IProjectInfo project);
    }
}
