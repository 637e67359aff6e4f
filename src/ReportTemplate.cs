/*
 * Business object for a report template: its name, title, areas and page settings, plus lazily
 * loaded child lists of fields and options whose available kinds come from the template's
 * ReportTemplateType. A new template is built either from a type, which seeds every defined field
 * and option, or by copying another template, which merges the source's children. Fetching loads
 * the stored row and its children through one Entity Framework context, then tops the children up
 * with any kinds the type defines that the stored rows lack. Saving writes the template row, on
 * update only when it changed, and then, through UpdateChildren, only those child lists that were
 * ever loaded.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Csla;
using Csla.Data.EntityFrameworkCore;
using Csla.Rules;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;
using Dravidor.Data.Ef;
using EfReportTemplate = Dravidor.Cooperative.DalEf.ReportTemplate;
using EfReportTemplateField = Dravidor.Cooperative.DalEf.ReportTemplateField;
using EfReportTemplateOption = Dravidor.Cooperative.DalEf.ReportTemplateOption;

namespace Dravidor.Cooperative.Business
{
    [Serializable]
    public class ReportTemplate : IdBusinessBaseMgd<ReportTemplate>
    {
        // Max lengths
        public const int NAME_MAX_LENGTH = 50;

        // Properties
        public static readonly PropertyInfo<ReportTemplateType> ReportTemplateTypeProperty = RegisterProperty(p => p.ReportTemplateType, StringsBiz.Type);
        public ReportTemplateType ReportTemplateType
        {
            get => GetProperty(ReportTemplateTypeProperty);
            private set => SetProperty(ReportTemplateTypeProperty, value);
        }

        public static readonly PropertyInfo<string> NameProperty = RegisterProperty(p => p.Name, StringsBiz.Name);
        [Required]
        [StringLength(NAME_MAX_LENGTH)]
        public string Name
        {
            get => GetProperty(NameProperty);
            set => SetProperty(NameProperty, value);
        }

        public static readonly PropertyInfo<string> TitleProperty = RegisterProperty(p => p.Title, StringsBiz.Title);
        [StringLength(100)]
        public string Title
        {
            get => GetProperty(TitleProperty);
            set => SetProperty(TitleProperty, value);
        }

        public string TitleOrName
        {
            get
            {
                // Falls back to Name when Title is null or empty; for Title "" and Name "Stock"
                // the result is "Stock".
                using (BypassPropertyChecks) return (!string.IsNullOrEmpty(Title)) ? Title : Name;
			}
        }

        public static readonly PropertyInfo<string> AreasProperty = RegisterProperty(p => p.Areas, StringsBiz.Areas);
        public string Areas
        {
            get => GetProperty(AreasProperty);
            set => SetProperty(AreasProperty, value);
        }

        public static readonly PropertyInfo<PaperSizeEnum> PaperSizeProperty = RegisterProperty(p => p.PaperSize, StringsBiz.PaperSize);
        public PaperSizeEnum PaperSize
        {
            get => GetProperty(PaperSizeProperty);
            set => SetProperty(PaperSizeProperty, value);
        }

        public static readonly PropertyInfo<PageOrientationEnum> PageOrientationProperty = RegisterProperty(p => p.PageOrientation, StringsBiz.PageOrientation);
        public PageOrientationEnum PageOrientation
        {
            get => GetProperty(PageOrientationProperty);
            set => SetProperty(PageOrientationProperty, value);
        }

        public static readonly PropertyInfo<DateTime> LastChangedProperty = RegisterProperty(p => p.LastChanged, StringsBiz.LastChanged);
        public DateTime LastChanged { get => GetProperty(LastChangedProperty); private set => SetProperty(LastChangedProperty, value); }

        public override string ToString() { return Name; }

        public static readonly PropertyInfo<ReportTemplateFields> FieldsProperty = RegisterProperty(p => p.Fields, StringsScb.Fields, RelationshipTypes.LazyLoad);
        /// <summary>
        /// On first access the list is created empty by NewReportTemplateFields unless
        /// DataPortal_Fetch has already put one in place with LoadProperty.
        /// </summary>
        public ReportTemplateFields Fields { get => LazyGetProperty(FieldsProperty, ReportTemplateFields.NewReportTemplateFields); }

        private void AddFields()
        {
            // Ensures the list has one entry per field type of the template's type. AddNew hands
            // back an existing entry unchanged, so after a fetch this only adds kinds missing from
            // the stored rows. An added field starts visible only when the template is new and its
            // field type is visible, so fields added to an existing template start hidden.
            ReportTemplateFieldTypes fieldTypes = ReportTemplateType.FieldTypes;
            ReportTemplateFields fields = Fields;
            foreach (ReportTemplateFieldType fieldType in fieldTypes)
                fields.AddNew(fieldType.Field, fieldType.Name, (IsNew && fieldType.IsVisible));
        }

        public static readonly PropertyInfo<ReportTemplateOptions> OptionsProperty = RegisterProperty(p => p.Options, StringsBiz.Options, RelationshipTypes.LazyLoad);
        public ReportTemplateOptions Options { get => LazyGetProperty(OptionsProperty, ReportTemplateOptions.NewReportTemplateOptions); }

        private void AddOptions()
        {
            // Seeds one option per option type of the template's type, each with that type's
            // DefaultValue.
            ReportTemplateOptionTypes optionTypes = ReportTemplateType.OptionTypes;
            ReportTemplateOptions options = Options;
            foreach (ReportTemplateOptionType optionType in optionTypes)
                options.AddNew(optionType, optionType.DefaultValue);
        }

        // Rules

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
        }

        // Criteria

        [Serializable]
        private class Criteria : CriteriaBase<Criteria>
        {
            /// <summary>
            /// Carries the type alongside the key because the type is not read from the database:
            /// DataPortal_Fetch takes it from here to name fields and to drop stored fields the
            /// type no longer defines.
            /// </summary>
            public Guid Id { get; private set; }
            public ReportTemplateType ReportTemplateType { get; private set; }

            public Criteria(Guid id, ReportTemplateType reportTemplateType)
            {
                Id = id;
                ReportTemplateType = reportTemplateType;
            }
        }

        // Factory methods

        public static ReportTemplate NewReportTemplate(ReportTemplateType type)
        {
            // The data portal routes this to the DataPortal_Create overload that takes a
            // ReportTemplateType, and RunLocal keeps that call on the client.
            return DataPortal.Create<ReportTemplate>(type);
        }

        public static ReportTemplate NewReportTemplate(ReportTemplate copyFrom)
        {
            return DataPortal.Create<ReportTemplate>(copyFrom);
        }

        public static ReportTemplate GetReportTemplate(Guid id, ReportTemplateType type)
        {
            return DataPortal.Fetch<ReportTemplate>(new Criteria(id, type));
        }

        public static async System.Threading.Tasks.Task<ReportTemplate> GetReportTemplateAsync(Guid id, ReportTemplateType type)
        {
            return await DataPortal.FetchAsync<ReportTemplate>(new Criteria(id, type));
        }

        public static void DeleteReportTemplate(Guid id)
        {
            // Deletes by key through DataPortal_Delete without fetching the template first.
            DataPortal.Delete<ReportTemplate>(id);
        }

        public static async System.Threading.Tasks.Task DeleteReportTemplateAsync(Guid id)
        {
            await DataPortal.DeleteAsync<ReportTemplate>(id);
        }

        // Data Portal

        [RunLocal]
        private void DataPortal_Create(ReportTemplateType type)
        {
            // Property checks are bypassed while the defaults are loaded so no rule runs per
            // assignment; CheckRules afterwards evaluates all of them once, for example Required
            // on Name if the type's name is empty.
            using (BypassPropertyChecks)
            {
                Id = Guid.NewGuid();
                ReportTemplateType = type;
                Name = type.Name;
                Title = string.Empty;
                Areas = string.Empty;
                PaperSize = PaperSizeEnum.A4;
                PageOrientation = PageOrientationEnum.Portrait;
			}

            BusinessRules.CheckRules();

            // Children are seeded after the template's own properties because AddFields and
            // AddOptions read ReportTemplateType. The object is new here, so each field starts
            // with the visibility its field type gives.
            AddFields();
            AddOptions();
        }

        [RunLocal]
        private void DataPortal_Create(ReportTemplate copyFrom)
        {
            using (BypassPropertyChecks)
            {
                Id = Guid.NewGuid();
                ReportTemplateType = copyFrom.ReportTemplateType;
                // The name gets a separator and the lowercased Copy string appended. A source name
                // near NAME_MAX_LENGTH can be pushed past that limit, which CheckRules then
                // reports as a broken rule.
                Name = copyFrom.Name + " - " + StringsBiz.Copy.ToLower();
                Title = copyFrom.Title;
                Areas = copyFrom.Areas;
                PaperSize = copyFrom.PaperSize;
                PageOrientation = copyFrom.PageOrientation;
			}

            BusinessRules.CheckRules();

            // The new Fields and Options lists start empty here, so CopyFrom adds every source
            // entry. No AddFields or AddOptions pass runs, so kinds the source lacks are not
            // added.
            Fields.CopyFrom(copyFrom.Fields);
            Options.CopyFrom(copyFrom.Options);
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            // The type is set before any child is loaded because the child fetch, AddFields and
            // AddOptions all read it.
            using (BypassPropertyChecks)
                ReportTemplateType = criteria.ReportTemplateType;

            using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
            {
                var data = ctx.DbContext;
                // Single throws when no row has this Id, so a missing template surfaces as an
                // exception rather than as an empty object.
                EfReportTemplate template = data.ReportTemplates.Single(r => r.Id == criteria.Id);
                using (BypassPropertyChecks)
                {
                    Id = template.Id;
                    Name = template.Name;
                    Title = template.Title;
                    Areas = template.Areas;
                    PaperSize = (PaperSizeEnum)template.PaperSize;
                    PageOrientation = (PageOrientationEnum)template.PageOrientation;
                    LastChanged = template.LastChanged;
                }

                // Stored fields are handed over in SortOrder order and options in Option order;
                // AddFields and AddOptions then add the kinds the type defines but the rows lack.
                EfReportTemplateField[] fieldData = template.ReportTemplateFields.OrderBy(f => f.SortOrder).ToArray();
                LoadProperty(FieldsProperty, ReportTemplateFields.GetReportTemplateFields(fieldData, ReportTemplateType));
                AddFields();

                EfReportTemplateOption[] optionData = template.ReportTemplateOptions.OrderBy(o => o.Option).ToArray();
                LoadProperty(OptionsProperty, ReportTemplateOptions.GetReportTemplateOptions(optionData, ReportTemplateType));
                AddOptions();
            }
        }

        [Transactional(TransactionalTypes.TransactionScope)] // Do not remove
        protected override void DataPortal_Insert()
        {
            // The template row is saved before UpdateChildren so child rows inserted afterwards
            // can refer to its Id. The TransactionScope rolls the template row back as well if a
            // child save throws.
            using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
            {
                var data = ctx.DbContext;
                EfReportTemplate template = new EfReportTemplate();
                SetData(template);
                data.ReportTemplates.Add(template);
                data.SaveChanges();

                // LastChanged is read back from the entity after SaveChanges, so this object holds
                // whatever value the saved entity carries.
                using (BypassPropertyChecks)
                    LastChanged = template.LastChanged;

                UpdateChildren();
            }
        }

        [Transactional(TransactionalTypes.TransactionScope)] // Do not remove
        protected override void DataPortal_Update()
        {
            using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
            {
                // The template row is written only when its own properties changed; a save where
                // only fields or options changed goes straight to UpdateChildren.
                if (IsSelfDirty)
                {
                    var data = ctx.DbContext;
                    EfReportTemplate template = new EfReportTemplate();
                    SetData(template);
                    // A fresh entity is attached as modified instead of a loaded one, so every
                    // column SetData fills is written, together with the LastChanged value this
                    // object last held.
                    template.LastChanged = LastChanged;
                    data.AttachAsModified(template);
                    data.SaveChanges();

                    using (BypassPropertyChecks)
                        LastChanged = template.LastChanged;
                }

                UpdateChildren();
            }
        }

        private void SetData(EfReportTemplate data)
        {
            // Trimming happens on the business object itself, so after a save Name, Title and
            // Areas keep their trimmed values; none of them may be null at this point.
            SanitiseValues();
            using (BypassPropertyChecks)
            {
                data.Id = Id;
                data.Type = ReportTemplateType.Key;
                data.Name = Name;
                data.Title = Title;
                data.Areas = Areas;
                data.PaperSize = (int)PaperSize;
                data.PageOrientation = (int)PageOrientation;
            }
        }

        private void SanitiseValues()
        {
            using (BypassPropertyChecks)
            {
                Name = Name.Trim();
                Title = Title.Trim();
                Areas = Areas.Trim();
            }
        }

        private void UpdateChildren()
        {
            // FieldExists is false for a lazy list that was never touched, so that list is skipped
            // rather than created empty and saved. Each child receives this template as its
            // parent.
            if (FieldManager.FieldExists(FieldsProperty))
                DataPortal.UpdateChild(ReadProperty(FieldsProperty), this);
            if (FieldManager.FieldExists(OptionsProperty))
                DataPortal.UpdateChild(ReadProperty(OptionsProperty), this);
        }

        [Transactional(TransactionalTypes.TransactionScope)] // Do not remove
        protected override void DataPortal_DeleteSelf() { DataPortal_Delete(Id); }

        [Transactional(TransactionalTypes.TransactionScope)] // Do not remove
        private void DataPortal_Delete(Guid id)
        {
            using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
            {
                ctx.DbContext.DeleteByPK<EfReportTemplate>(id);
            }
        }

        protected override string FriendlyNameSingular { get { return StringsScb.ReportTemplate; } }
        protected override string FriendlyNamePlural { get { return StringsScb.ReportTemplates; } }
    }
}
