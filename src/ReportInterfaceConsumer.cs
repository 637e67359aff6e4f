/*
 * Gathers report template types and reporters from MEF-imported providers and matches them against
 * a report context. Both lists are built on first read by asking every provider, then kept for
 * later calls; a null import yields an empty list. GetReporter returns the first reporter able to
 * handle a template key, and GetReportLinks pairs every reporter with every template type it
 * accepts for the context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Dravidor.Cooperative.Business
{
    public class ReportInterfaceConsumer : ExtensionConsumer
    {
        #region Properties

        /// <summary>
        /// Single shared instance, created on the first read of Instance.
        /// </summary>
        private static ReportInterfaceConsumer s_instance;
        public static ReportInterfaceConsumer Instance
        {
            get
            {
                if (s_instance == null) s_instance = new ReportInterfaceConsumer();
                return s_instance;
            }
        }

        [ImportMany]
        public IEnumerable<Lazy<IReportTemplateTypeProvider>> ReportTemplateTypeProviders { get; private set; }

        private ReportTemplateTypes m_reportTemplateTypes = null;
        public ReportTemplateTypes ReportTemplateTypes
        {
            get
            {
                // Built once, so providers imported after the first read are not asked.
                if (m_reportTemplateTypes == null)
                {
                    m_reportTemplateTypes = new ReportTemplateTypes();

                    if (ReportTemplateTypeProviders != null)
                    {
                        foreach (var item in ReportTemplateTypeProviders)
                        {
                            m_reportTemplateTypes.AddRange(item.Value.GetReportTemplateTypes());
                        }
                    }
                }
                return m_reportTemplateTypes;
            }
        }

        /// <summary>
        /// Linear search returning the first template type with this key, or null when none
        /// matches.
        /// </summary>
        public ReportTemplateType GetReportTemplateType(int key)
        {
            foreach (var reportType in this.ReportTemplateTypes)
            {
                if (reportType.Key == key) return reportType;
            }
            return null;
        }


        [ImportMany]
        public IEnumerable<Lazy<IReporterProvider>> ReporterProviders { get; private set; }

        private Reporters m_reporters = null;
        public Reporters Reporters
        {
            get
            {
                if (m_reporters == null)
                {
                    m_reporters = new Reporters();

                    if (ReporterProviders != null)
                    {
                        foreach (var item in ReporterProviders)
                        {
                            m_reporters.AddRange(item.Value.GetReporters());
                        }
                    }
                }
                return m_reporters;
            }
        }

        /// <summary>
        /// Provider and reporter order decide which reporter is returned when several can handle
        /// the key; null when none can.
        /// </summary>
        public IReporter GetReporter(int key, ReportContext context)
        {
            foreach (var reporter in this.Reporters)
            {
                if (reporter.CanCreateReport(key, context)) return reporter;
            }
            return null;
        }

        #endregion Properties

        /// <summary>
        /// Checks every reporter against every template type, so 2 reporters and 3 types make 6
        /// checks; links come out grouped by reporter and share the same context.
        /// </summary>
        public ReportLinks GetReportLinks(ReportContext context)
        {
            ReportLinks links = new ReportLinks();

            var types = this.ReportTemplateTypes;
            foreach (var reporter in this.Reporters)
            {
                foreach (var templateType in types)
                {
                    if (reporter.CanCreateReport(templateType.Key, context))
                    {
                        ReportLink link = new ReportLink(context, reporter, templateType);
                        links.Add(link);
                    }
                }
            }
            return links;
        }
    }
}
