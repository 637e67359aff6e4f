/*
 * Looks up a report option by integer template type key; callers must cast the returned Object.
 */
using System;

namespace Dravidor.Cooperative.Business
{
    public interface IHasReportOption
    {
        Object GetReportOption(Int32 reportTemplateTypeKey);
    }
}
