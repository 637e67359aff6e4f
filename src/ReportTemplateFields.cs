/*
 * Ordered list of a report template's field entries; AddNew and CopyFrom add at most one entry per
 * field number. Lookups find fields by number with a linear scan, and GetSortedVisibleFields lays
 * the entries out by SortOrder. On fetch, rows whose field the template's type no longer defines
 * are dropped before NormaliseSortOrder runs.
 */
using System;
using System.Collections.Generic;
using Csla;
using Dravidor.Business.Csla;
using EfReportTemplateField = Dravidor.Cooperative.DalEf.ReportTemplateField;

namespace Dravidor.Cooperative.Business
{
    [Serializable]
    public class ReportTemplateFields : SortOrderListBase<ReportTemplateFields, ReportTemplateField>
    {
        public ReportTemplate ReportTemplate { get => Parent as ReportTemplate; }

        // Working methods

        internal ReportTemplateField AddNew(int field, string name, bool isVisible)
        {
            // Returns the existing entry for a field number instead of adding a second one,
            // leaving its visibility untouched; a new entry goes to the end via NextSortOrder.
            ReportTemplateField result = GetField(field);
            if (result != null) return result;
            result = ReportTemplateField.NewReportTemplateField(field, isVisible);
            result.SortOrder = NextSortOrder;
            Add(result);
            return result;
        }

        public ReportTemplateField GetField(int field)
        {
            // Linear scan that returns the first match or null; HasField, IsFieldVisible and
            // GetFieldName build on it and give false or empty when the field is absent.
            foreach (ReportTemplateField r in this)
                if (r.Field == field) return r;
            return null;
        }

        public bool HasField(int field)
        {
            ReportTemplateField rtf = GetField(field);
            return (rtf != null);
        }

        public bool IsFieldVisible(int field)
        {
            ReportTemplateField rtf = GetField(field);
            if (rtf != null)
                return rtf.IsVisible;
            return false;
        }

        public string GetFieldName(int field)
        {
            ReportTemplateField rtf = GetField(field);
            if (rtf != null)
                return rtf.Name;
            return string.Empty;
        }

        public List<ReportTemplateField> GetSortedVisibleFields()
        {
            // Create a new collection
            ReportTemplateField[] unsortedFields = new ReportTemplateField[Count];

            // Inject ReportTemplateFields into new collection (using Sort Order)
            foreach (ReportTemplateField rtf in this)
                unsortedFields[rtf.SortOrder] = rtf;

            // Copy fields into List (omitting non-visible items)
            List<ReportTemplateField> fields = new List<ReportTemplateField>();
            foreach (ReportTemplateField field in unsortedFields)
            {
                if (!field.IsVisible) continue;
                fields.Add(field);
            }
            return fields;
        }

        /// <summary>
        /// Merges by field number: missing fields are added, existing ones take the source's
        /// visibility; every copied field takes the source's SortOrder, and fields the source
        /// lacks follow after them.
        /// </summary>
        internal void CopyFrom(ReportTemplateFields fields)
        {
            foreach (ReportTemplateField field in fields)
            {
                ReportTemplateField thisField = GetField(field.Field);
                if (thisField == null)
                    thisField = AddNew(field.Field, field.Name, field.IsVisible);
                else
                    thisField.IsVisible = field.IsVisible;
                thisField.SortOrder = field.SortOrder;
            }
            // Fields the source lacks are numbered on from the source's NextSortOrder, in this
            // list's current order, after the copied ones.
            int sortOrder = fields.NextSortOrder;
            foreach (ReportTemplateField thisField in this)
                if (!fields.HasField(thisField.Field)) thisField.SortOrder = sortOrder++;
        }

        // Factory methods (used to create new objects)
        internal static ReportTemplateFields NewReportTemplateFields() { return new ReportTemplateFields(); }

        // DataPortal methods (used to get existing objects)
        internal static ReportTemplateFields GetReportTemplateFields(EfReportTemplateField[] data, ReportTemplateType type) { return DataPortal.FetchChild<ReportTemplateFields>(data, type); }

        private void Child_Fetch(EfReportTemplateField[] data, ReportTemplateType type)
        {
            if (data == null) return;

            // List change events are off during the load and switched back on at the end; a null
            // array returns before this line and leaves them as they were.
            RaiseListChangedEvents = false;

            ReportTemplateFieldTypes fieldTypes = type.FieldTypes;

            foreach (EfReportTemplateField dbReportTemplateField in data)
            {
                ReportTemplateField field = ReportTemplateField.GetReportTemplateField(dbReportTemplateField);
                Add(field);

                ReportTemplateFieldType fieldType = fieldTypes.GetReportTemplateFieldType(dbReportTemplateField.Field);
                // Each row is added first and removed again when the template's type has no field
                // type for its number, so stale stored fields do not stay in the list.
                if (fieldType == null) RemoveItem(IndexOf(field));
            }

            NormaliseSortOrder();

            RaiseListChangedEvents = true;
        }
    }
}
