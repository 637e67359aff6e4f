/*
 * Carries what a reporter works from: a project id, a name, the business object, an option, an
 * area and the items to report on. Items come from the selected objects of an ISelectables when
 * one is attached, and otherwise from a fixed array set at construction. Split turns one context
 * into one context per item, and ReportContexts is a bindable list whose Add builds and appends a
 * context in one step.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Dravidor.Business.Csla;

namespace Dravidor.Cooperative.Business
{
    /// <summary>
    /// Les contextes qui peuvent être traités par un IReporter
    /// </summary>
    [Serializable()]
    public class ReportContext
    {
        #region Fields

        public Guid ProjectId { get; private set; }

        public string Name { get; private set; }

        public object BusinessObject { get; private set; }

        public ISelectables SelectableItems { get; private set; }

        public object Option { get; set; }

        public string Area { get; set; } = string.Empty;

        private object[] m_items = new object[] { };
        /// <summary>Items</summary>
        public object[] Items
        {
            // The selection is read on every access, so Items follows later selection changes;
            // without selectables the fixed array, empty by default, is returned.
            get
            {
                if (SelectableItems != null) return SelectableItems.GetSelectedObjects();
                return m_items;
            }
        }

        /// <summary>
        /// Creates one context per current item, each holding just that item with no selectables.
        /// Example: three selected objects give three single-item contexts; no items give an empty
        /// array.
        /// </summary>
        public ReportContext[] Split()
        {
            List<ReportContext> contexts = new List<ReportContext>();

            foreach (var item in Items)
            {
                ReportContext context = new ReportContext(this.BusinessObject);
                // The constructor derives ProjectId from the business object, so it is overwritten
                // here to keep this context's id.
                context.ProjectId = ProjectId;
                context.Name = Name;
                context.Option = Option;
                context.Area = Area;
                context.m_items = new object[] { item };
                context.SelectableItems = null;
                contexts.Add(context);
            }

            return contexts.ToArray();
        }

        #endregion Fields

        public ReportContext(object businessObject)
            : this(businessObject, new object[0])
        {
        }

        public ReportContext(object businessObject, object[] items)
        {
            this.ProjectId = ProjectBase.GetProjectId(businessObject);
            Name = string.Empty;
            this.BusinessObject = businessObject;
            if (items != null) m_items = items;
        }

        public ReportContext(object businessObject, Guid[] ids)
            : this(businessObject, new object[0])
        {
            // Each Guid is boxed into the object array; null ids keep the empty array set by the
            // chained constructor.
            if (ids != null) m_items = ids.Cast<object>().ToArray();
        }

        public ReportContext(Guid projectId, string name, object businessObject, ISelectables selectableItems)
        {
            this.ProjectId = projectId;
            this.Name = name;
            this.BusinessObject = businessObject;
            this.SelectableItems = selectableItems;
            // The selectables are handed to ISelectablesExtensions.SelectAll before the context is
            // used.
            if (selectableItems != null) ISelectablesExtensions.SelectAll(selectableItems);
        }
    }

    [Serializable()]
    public class ReportContexts : BindingList<ReportContext>
    {
        public ReportContext Add(Guid projectId, string name, object businessObject, ISelectables selectableItems)
        {
            var context = new ReportContext(projectId, name, businessObject, selectableItems);
            base.Add(context);
            return context;
        }
    }
}
