/*
 * Pairs a report context with a reporter and a template type whose values are set only by the
 * constructor; ReportLinks is a list of such pairs.
 */
using System;
using System.Collections.Generic;

namespace Dravidor.Cooperative.Business
{
    [Serializable()]
    public class ReportLink
    {
        public ReportContext Context { get; private set; }
        public IReporter Reporter { get; private set; }
        public ReportTemplateType TemplateType { get; private set; }
        public ReportLink(ReportContext context, IReporter reporter, ReportTemplateType templateType)
        {
            this.Context = context;
            this.Reporter = reporter;
            this.TemplateType = templateType;
        }
    }

    [Serializable()]
    public class ReportLinks : List<ReportLink>
    {
    }
}
