/*
 * One field entry of a report template: which field it shows, whether it is visible, its column
 * header and alignment, and its position. Name and default header are not stored; they are looked
 * up from the parent template's ReportTemplateType through the owning ReportTemplateFields list
 * and cached until Field changes. An empty stored header means the default header applies, and
 * SetData keeps it that way by storing a header equal to the default as empty. Rows are inserted
 * and updated as children of the template and deleted by template id and field number.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Csla;
using Csla.Core;
using Csla.Data.EntityFrameworkCore;
using Csla.Rules;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;
using Dravidor.Data.Ef;
using EfReportTemplateField = Dravidor.Cooperative.DalEf.ReportTemplateField;

namespace Dravidor.Cooperative.Business
{
    [Serializable]
    public class ReportTemplateField : SortOrderBusinessBase<ReportTemplateField>, ISelectable
    {
        // Properties
        public static readonly PropertyInfo<Guid> ReportTemplateIdProperty = RP(p => p.ReportTemplateId, StringsScb.ReportTemplate);
        private Guid m_reportTemplateId;
        /// <summary>
        /// Set only when the row is fetched or first inserted; a newly created field holds an empty
        /// Guid until its template saves it.
        /// </summary>
        public Guid ReportTemplateId { get => GetProperty(ReportTemplateIdProperty, m_reportTemplateId); }
        /// <summary>
        /// Null when the field is not inside a ReportTemplateFields list or when that list has no
        /// ReportTemplate parent.
        /// </summary>
        internal ReportTemplate ReportTemplate { get => Parent is ReportTemplateFields fields ? fields.ReportTemplate : null; }

        public static readonly PropertyInfo<int> FieldProperty = RP(p => p.Field, StringsScb.Field);
        private int m_field;
        public int Field
        {
            get => GetProperty(FieldProperty, m_field);
            set
            {
                SetProperty(FieldProperty, ref m_field, value);
                // Name and DefaultHeader belong to the field, so they are looked up again.
                m_name = null;
                m_defaultHeader = null;
            }
        }

        private string m_name = null;
        public string Name
        {
            get
            {
                if (m_name == null)
                {
                    ReportTemplate reportTemplate = ReportTemplate;
                    // Without a parent an empty string is returned and nothing is cached, so a
                    // later read after the field joins a template still resolves the name.
                    if (reportTemplate == null) return string.Empty;
                    m_name = reportTemplate.ReportTemplateType.FieldTypes.GetName(m_field);
                }
                return m_name;
            }
        }

        public static readonly PropertyInfo<bool> IsVisibleProperty = RP(p => p.IsVisible, StringsBiz.Visible);
        private bool m_isVisible = true;
        public bool IsVisible
        {
            get => GetProperty(IsVisibleProperty, m_isVisible);
            set => SetProperty(IsVisibleProperty, ref m_isVisible, value);
        }

        private string m_defaultHeader = null;
        public string DefaultHeader
        {
            get
            {
                if (m_defaultHeader == null)
                {
                    ReportTemplate reportTemplate = ReportTemplate;
                    if (reportTemplate == null) return string.Empty;
                    m_defaultHeader = reportTemplate.ReportTemplateType.FieldTypes.GetHeader(m_field);
                }
                return m_defaultHeader;
            }
        }

        /// <summary>
        /// Reverts to the default header by storing an empty header. When m_header is already
        /// empty, SetProperty would see no change, so it is nulled first to make the assignment
        /// count and raise notifications.
        /// </summary>
        public void UseDefaultHeader()
        {
            if (m_header == string.Empty) m_header = null; // Forces header into Getter update
            Header = string.Empty;
        }

        public static readonly PropertyInfo<string> HeaderProperty = RP(p => p.Header, StringsScb.Header);
        private string m_header = string.Empty;
        [StringLength(50)]
        public string Header
        {
            // An empty stored header reads as DefaultHeader, so ToString and bindings show the
            // default until a custom header is set; IsCustomHeader reports which case applies.
            get => m_header == string.Empty ? DefaultHeader : m_header;
            set => SetProperty(HeaderProperty, ref m_header, value);
        }

        public static readonly PropertyInfo<bool> IsCustomHeaderProperty = RP(p => p.IsCustomHeader);
        public bool IsCustomHeader { get => m_header != string.Empty; }

        public static readonly PropertyInfo<AlignmentHorizontal> AlignmentHorizontalProperty = RP(p => p.AlignmentHorizontal, StringsScb.AlignmentHorizontal);
        private AlignmentHorizontal m_alignmentHorizontal = AlignmentHorizontal.Default;
        public AlignmentHorizontal AlignmentHorizontal
        {
            get => GetProperty(AlignmentHorizontalProperty, m_alignmentHorizontal);
            set => SetProperty(AlignmentHorizontalProperty, ref m_alignmentHorizontal, value);
        }

        public static readonly PropertyInfo<string> AlignmentHorizontalDisplayProperty = RP(p => p.AlignmentHorizontalDisplay);
        public string AlignmentHorizontalDisplay { get => m_alignmentHorizontal.GetFriendlyName(); }

        protected override void OnPropertyChanged(IPropertyInfo propertyInfo)
        {
            // Header and AlignmentHorizontal have computed companions with no setter, so their
            // change notifications are raised here whenever the source property changes.
            base.OnPropertyChanged(propertyInfo);

            if (propertyInfo == HeaderProperty)
                OnPropertyChanged(IsCustomHeaderProperty);

            if (propertyInfo == AlignmentHorizontalProperty)
				OnPropertyChanged(AlignmentHorizontalDisplayProperty);
		}

        public override string ToString() { return Header; }

        // Rules

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
        }

        // Factory methods

        internal static ReportTemplateField NewReportTemplateField(int field, bool isVisible) { return DataPortal.CreateChild<ReportTemplateField>(field, isVisible); }
        internal static ReportTemplateField GetReportTemplateField(EfReportTemplateField data) { return DataPortal.FetchChild<ReportTemplateField>(data); }

        // Data Portal

        [RunLocal]
        private void Child_Create(int field, bool isVisible)
        {
            // Only field and visibility are set: the header stays empty so the default applies,
            // alignment stays Default, and the template id is filled in at insert.
            m_field = field;
            m_isVisible = isVisible;
        }

        private void Child_Fetch(EfReportTemplateField data)
        {
            m_reportTemplateId = data.ReportTemplateId;
            m_field = data.Field;
            m_isVisible = data.IsVisible;
            m_header = data.Header;
            m_alignmentHorizontal = (AlignmentHorizontal)data.AlignmentHorizontal;
            m_sortOrder = data.SortOrder;
        }

        private void Child_Insert(ReportTemplate reportTemplate)
        {
            // Taken from the parent at insert because Child_Create never sets it.
            m_reportTemplateId = reportTemplate.Id;

            // This runs while the parent's DataPortal_Insert or DataPortal_Update holds a context
            // for the same connection string, so DbContextManager hands back that shared context.
            using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
            {
                var data = ctx.DbContext;
                EfReportTemplateField field = new EfReportTemplateField();
                SetData(field);
                data.ReportTemplateFields.Add(field);
                data.SaveChanges();
            }
        }

        private void Child_Update(ReportTemplate reportTemplate)
        {
            using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
            {
                var data = ctx.DbContext;
                EfReportTemplateField field = new EfReportTemplateField();
                SetData(field);
                // A fresh entity is attached as modified, so every column SetData fills is
                // written, including SortOrder.
                data.AttachAsModified(field);
                data.SaveChanges();
            }
        }

        private void SetData(EfReportTemplateField data)
        {
            // Trimming and blanking also change this object. A header typed as " Total " where the
            // default is "Total" is stored empty, so it keeps following the default if the default
            // changes later.
            m_header = m_header.Trim();
            if (m_header == DefaultHeader) m_header = string.Empty; // Only want default pulling through if user has not altered it
            data.ReportTemplateId = m_reportTemplateId;
            data.Field = m_field;
            data.IsVisible = m_isVisible;
            data.Header = m_header;
            data.AlignmentHorizontal = (int)m_alignmentHorizontal;
            data.SortOrder = m_sortOrder;
        }

        private void Child_DeleteSelf()
        {
            using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
            {
                // Deletes by template id and field number, a pair that AddNew keeps unique within
                // a template.
                ctx.DbContext.ReportTemplateFieldDelete(m_reportTemplateId, m_field);
            }
        }

        // ISelectable

        bool ISelectable.Selected
        {
            // Selection is visibility: setting Selected goes through IsVisible so rules and change
            // tracking apply, and then raises a change for Selected itself.
            get => m_isVisible;
            set
            {
                IsVisible = value;
                OnPropertyChanged(nameof(ISelectable.Selected));
            }
        }

        protected override string FriendlyNameSingular { get { return StringsScb.Field; } }
        protected override string FriendlyNamePlural { get { return StringsScb.Fields; } }
    }
}
