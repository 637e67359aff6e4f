/*
 * Turns generic object properties into flat, read-only value records for display. Each
 * GenericObjectDataProperty keeps every typed slot, but only the slot that matches
 * PropertyTypeDataType is meaningful; GetValue picks that slot and GetValueString renders it.
 * Records come either from a live GenericObjectProperty or from bulk query rows, where the class's
 * property definitions are joined with stored values, categorical codes and unit types.
 * GenericObjectDataProperties gathers the records for one object.
 */
namespace Dravidor.Cooperative.Business
{
    using System;
    using System.Collections.Generic;
    using Csla;
    using Dravidor.Business;
    using DalEf = Dravidor.Cooperative.DalEf;

    /// <summary>
    /// Pairs a CSLA PropertyInfo with a display name and its source property; the values are set
    /// only through the constructor.
    /// </summary>
    public class PropertyInfoFriendlyName
    {
        #region Constructor

        public PropertyInfoFriendlyName(PropertyInfo<object> propertyInfo, string friendlyName, GenericObjectProperty property)
        {
            PropertyInfo = propertyInfo;
            FriendlyName = friendlyName;
            Property = property;
        }

        #endregion

        #region Properties

        public PropertyInfo<object> PropertyInfo { get; private set; }
        public string FriendlyName { get; private set; }
        public GenericObjectProperty Property { get; private set; }

        #endregion
    }

    public class GenericObjectDataProperty
    {
        #region Public Properties

        public Guid GenericClassPropertyId { get; private set; }

        public bool BoolValue { get; private set; }
        public long IntegerValue { get; private set; }
        public double DecimalValue { get; private set; }
        public string StringValue { get; private set; }
        public DateTime DateTimeValue { get; private set; }
        public Guid GuidValue { get; private set; }

        public string PropertyTypeName { get; private set; }
        public DataTypeEnum PropertyTypeDataType { get; private set; }

        public string CategoricalDataTypeName { get; private set; }

        public string UnitTypeName { get; private set; }
        public string UnitTypeSymbol { get; private set; }

        public bool IsDeprecated { get; private set; }

        #endregion

        /// <summary>
        /// Builds a record from a live GenericObjectProperty; every typed slot is copied whatever
        /// the data type.
        /// </summary>
        internal GenericObjectDataProperty(GenericObjectProperty property)
        {
            GenericClassPropertyId = property.GenericClassPropertyId;

            BoolValue = property.BoolValue;
            IntegerValue = property.IntegerValue;
            DecimalValue = property.DecimalValue;
            StringValue = property.StringValue;
            DateTimeValue = property.DateTimeValue;
            GuidValue = property.GuidValue;

            PropertyTypeName = property.PropertyTypeName;
            PropertyTypeDataType = property.PropertyTypeDataType;

            CategoricalDataTypeName = property.CategoricalDataTypeName;
            // As in the bulk constructor, a categorical value shows the code's display text.
            if (PropertyTypeDataType == DataTypeEnum.Categorical)
                StringValue = property.GetValueString(string.Empty);

            UnitTypeName = property.UnitTypeName;
            UnitTypeSymbol = property.UnitTypeSymbol;

            IsDeprecated = property.IsDeprecated;
        }

        /// <summary>
        /// Returns the slot matching the data type, boxed: Date gives DateTimeValue, the text-like
        /// types and Categorical give StringValue, and the three bool types give BoolValue. Any
        /// data type not listed returns null.
        /// </summary>
        public object GetValue()
        {
            switch (PropertyTypeDataType)
            {
                case DataTypeEnum.Date: return DateTimeValue;

                case DataTypeEnum.MultilineText:
                case DataTypeEnum.Url:
                case DataTypeEnum.Text:
                case DataTypeEnum.ImageUrl:
                case DataTypeEnum.Categorical: return StringValue;

                case DataTypeEnum.BoolOnOff:
                case DataTypeEnum.BoolYesNo:
                case DataTypeEnum.Bool: return BoolValue;

                case DataTypeEnum.Integer: return IntegerValue;

                case DataTypeEnum.Decimal: return DecimalValue;

                case DataTypeEnum.Guid: return GuidValue;

                default: return null;
            }
        }

        /// <summary>
        /// A null from GetValue becomes an empty string; other values use ToString, so Integer 0
        /// gives "0" and a false Bool gives "False".
        /// </summary>
        public string GetValueString()
        {
            object value = GetValue();
            if (value == null)
                return string.Empty;
            return value.ToString();
        }
        /// <summary>
        /// The placeholder replaces both a null value and an empty string, so an empty Text value
        /// and an unlisted data type both show nullDataDisplayValue, while a zero number does not.
        /// </summary>
        public string GetValueString(string nullDataDisplayValue)
        {
            string value = GetValueString();
            if (string.IsNullOrEmpty(value))
                return nullDataDisplayValue;
            return value;
        }

        #region Data Access DalEf

        /// <summary>
        /// Builds a record from bulk rows. Here data is the stored value row, or null when the
        /// object has none for this class property; the type, categorical and unit details come
        /// from the dictionaries in results.
        /// </summary>
        internal GenericObjectDataProperty(DalEf.GenericObjectProperty data, DalEf.GenericClassProperty genericClassProperty, DalEfProjectGenericObjectsData results)
        {
            GenericClassPropertyId = genericClassProperty.Id;
            DalEf.PropertyType propertyType = results.PropertyTypes[genericClassProperty.PropertyTypeId];
            PropertyTypeName = propertyType.Name;
            PropertyTypeDataType = (DataTypeEnum)propertyType.DataType;
            // With no stored row, Date defaults to today and the text types to an empty string.
            // The bool, number and Guid slots stay at their defaults (false, 0, 0.0, Guid.Empty).
            if (data == null)
            {
                switch (PropertyTypeDataType)
                {
                    case DataTypeEnum.Date: DateTimeValue = DateTime.Today; break;

                    case DataTypeEnum.MultilineText:
                    case DataTypeEnum.Url:
                    case DataTypeEnum.Text:
                    case DataTypeEnum.ImageUrl:
                    case DataTypeEnum.Categorical: StringValue = string.Empty; break;
                }
            }
            else
            {
                // Nullable columns are copied only when set, leaving the default otherwise. A null
                // StringValue becomes an empty string, so string readers never get null from this
                // constructor.
                if (data.BoolValue.HasValue)
                    BoolValue = data.BoolValue.Value;
                if (data.IntegerValue.HasValue)
                    IntegerValue = data.IntegerValue.Value;
                if (data.DecimalValue.HasValue)
                    DecimalValue = data.DecimalValue.Value;
                StringValue = data.StringValue;
                if (StringValue == null)
                    StringValue = string.Empty;
                if (data.DateTimeValue.HasValue)
                    DateTimeValue = data.DateTimeValue.Value;
                if (data.GuidValue.HasValue)
                    GuidValue = data.GuidValue.Value;
            }

            // A categorical value is stored as a code in IntegerValue. ToValue turns the code into
            // text, taking IsFlags into account, and that text overwrites StringValue. The
            // property type must have a CategoricalDataTypeId, since .Value is read without a
            // check.
            if (PropertyTypeDataType == DataTypeEnum.Categorical)
            {
                DalEf.CategoricalDataType categoricalDataType = results.CategoricalDataTypes[propertyType.CategoricalDataTypeId.Value];
                DalEfCategoricalDataTypeValues dalEfCategoricalDataTypeValues = results.CategoricalDataTypeValues[categoricalDataType.Id];
                string categoricalDataTypeValue = dalEfCategoricalDataTypeValues.ToValue(categoricalDataType.IsFlags, IntegerValue);

                CategoricalDataTypeName = categoricalDataType.Name;
                StringValue = categoricalDataTypeValue;
            }

            // Every property type, categorical or not, is looked up in results.UnitTypes by its
            // UnitTypeId, so a unit row must be loaded for each type used.
            DalEf.UnitType unitType = results.UnitTypes[propertyType.UnitTypeId];
            UnitTypeName = unitType.Name;
            UnitTypeSymbol = unitType.Symbol;

            IsDeprecated = genericClassProperty.IsDeprecated;
        }

        #endregion
    }

    public class GenericObjectDataProperties : List<GenericObjectDataProperty>
    {
        /// <summary>
        /// Walks the class's property definitions rather than the stored values, so each defined
        /// property gets a record even without a stored row. A class with no entry in
        /// GenericClassPropertiesGroupedByClass yields an empty list. An object with no stored
        /// values passes null for every row, giving default values.
        /// </summary>
        internal GenericObjectDataProperties(Guid genericObjectId, Guid genericClassId, DalEfProjectGenericObjectsData results)
        {
            DalEfGenericClassProperties genericClassProperties;
            if (!results.GenericClassPropertiesGroupedByClass.TryGetValue(genericClassId, out genericClassProperties))
                return;

            DalEfGenericObjectProperties genericObjectPropertyByIds = null;
            results.GenericObjectProperties.TryGetValue(genericObjectId, out genericObjectPropertyByIds);
            foreach (DalEf.GenericClassProperty genericClassProperty in genericClassProperties)
            {
                DalEf.GenericObjectProperty genericObjectProperty = null;
                if (genericObjectPropertyByIds != null)
                    genericObjectProperty = genericObjectPropertyByIds.Get(genericClassProperty.Id);
                var dp = new GenericObjectDataProperty(genericObjectProperty, genericClassProperty, results);
                Add(dp);
            }
        }
        /// <summary>
        /// Makes one record per property of the live object, in the order of its Properties.
        /// </summary>
        internal GenericObjectDataProperties(GenericObject genericObject)
        {
            foreach (GenericObjectProperty property in genericObject.Properties)
            {
                var dp = new GenericObjectDataProperty(property);
                Add(dp);
            }
        }

        /// <summary>
        /// Linear search by class property id; returns the first match, or null when none matches.
        /// </summary>
        public GenericObjectDataProperty GetGenericObjectDataProperty(Guid id)
        {
            foreach (GenericObjectDataProperty property in this)
                if (property.GenericClassPropertyId == id)
                    return property;
            return null;
        }
    }
}
