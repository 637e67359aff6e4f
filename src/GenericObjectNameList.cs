/*
 * Loads read-only name entries for a given set of object ids. Each entry carries a name and, where
 * the object has a property whose class property has sort order zero, that property's typed value.
 * GetList wraps the ids in a criteria and fetches through the data portal. DataPortal_Fetch runs
 * one projected query and builds each child through one of two Child_Fetch overloads, depending on
 * whether such a property was found. Callers read the value through GetValue or its string forms,
 * or look an entry up by id.
 */
using Csla;
using Dravidor.Business;
using Dravidor.Business.Csla;
using System;
using System.Linq;

namespace Dravidor.Cooperative.Business
{

    [Serializable]
    public class GenericObjectNameInfo : ReadOnlyBaseHasId<GenericObjectNameInfo>
    {

        #region Business Properties

        public Guid GenericClassId { get; private set; }

        public string Name { get; private set; }

        public bool HasProperty { get; private set; }

        public DataTypeEnum PropertyTypeDataType { get; private set; }

        public bool BoolValue { get; private set; }

        public long IntegerValue { get; private set; }

        public double DecimalValue { get; private set; }

        public string StringValue { get; private set; }

        public DateTime DateTimeValue { get; private set; }

        public Guid GuidValue { get; private set; }

        /// <summary>
        /// Returns the typed field that matches PropertyTypeDataType. For example, Integer gives
        /// IntegerValue boxed as a long, and the three Bool kinds all give BoolValue. Any kind not
        /// listed here falls through to null.
        /// </summary>
        public object GetValue()
        {
            switch (PropertyTypeDataType)
            {
                case DataTypeEnum.Date: return this.DateTimeValue;
                case DataTypeEnum.Text:
                case DataTypeEnum.MultilineText:
                case DataTypeEnum.ImageUrl:
                case DataTypeEnum.Url:
                    return this.StringValue;
                case DataTypeEnum.Bool:
                case DataTypeEnum.BoolYesNo:
                case DataTypeEnum.BoolOnOff:
                    return this.BoolValue;
                case DataTypeEnum.Integer: return this.IntegerValue;
                case DataTypeEnum.Decimal: return this.DecimalValue;
                case DataTypeEnum.Guid: return this.GuidValue;
            }

            return null;
        }

        /// <summary>
        /// A null from GetValue becomes an empty string, so callers never receive null here.
        /// </summary>
        public string GetValueString()
        {
            var value = GetValue();

            if (value == null)
                return string.Empty;

            return value.ToString();
        }

        /// <summary>
        /// The fallback replaces only null or empty results. A Text value of "" shows the fallback,
        /// but a Bool false shows "False" and an Integer zero shows "0".
        /// </summary>
        public string GetValueString(string nullDataDisplayValue)
        {
            string valueString = GetValueString();

            if (string.IsNullOrEmpty(valueString))
                return nullDataDisplayValue;

            return valueString;
        }

        public override string ToString()
        {
            return Name;
        }
        #endregion

        #region Data Access
        private void Child_Fetch(Guid id, Guid genericClassId, string name)
        {
            Id = id;
            GenericClassId = genericClassId;
            Name = name;
            // With the Text kind and an empty value, GetValueString returns an empty string, so
            // the fallback overload shows its fallback text.
            PropertyTypeDataType = DataTypeEnum.Text;
            StringValue = string.Empty;
        }

        /// <summary>
        /// Used when the object has a sort-order-zero property, which is why HasProperty becomes
        /// true. A null argument leaves its field at the type default (false, 0, 0.0,
        /// DateTime.MinValue, Guid.Empty), so GetValue returns that default rather than null for a
        /// missing column value.
        /// </summary>
        private void Child_Fetch(
            Guid id, Guid genericClassId, string name, DataTypeEnum propertyTypeDataType, 
            bool? boolValue, long? integerValue, double? decimalValue, string stringValue, DateTime? dateTimeValue, Guid? guidValue)
        {
            Id = id;
            GenericClassId = genericClassId;
            Name = name;

            HasProperty = true;

            PropertyTypeDataType = propertyTypeDataType;

            if (boolValue.HasValue)
                BoolValue = boolValue.Value;

            if (integerValue.HasValue)
                IntegerValue = integerValue.Value;

            if (decimalValue.HasValue)
                DecimalValue = decimalValue.Value;

            StringValue = stringValue;

            // Keeps StringValue non-null, so the string kinds give "" rather than null and the
            // fallback overload still applies.
            if (StringValue == null)
                StringValue = string.Empty;

            if (dateTimeValue.HasValue)
                DateTimeValue = dateTimeValue.Value;

            if (guidValue.HasValue)
                GuidValue = guidValue.Value;
        }

        #endregion

        protected override string FriendlyNameSingular
        {
            get { return StringsScb.GenericObject; }
        }
        protected override string FriendlyNamePlural
        {
            get { return StringsScb.GenericObjects; }
        }
    }

    [Serializable]
    public class GenericObjectNameList : ReadOnlyListBaseHasId<GenericObjectNameList, GenericObjectNameInfo>
    {
        /// <summary>
        /// Linear scan that returns the first entry with a matching Id, or null when none matches.
        /// </summary>
        public GenericObjectNameInfo GetGenericObjectNameInfo(Guid id)
        {
            foreach (var item in this)
            {
                if (item.Id == id)
                    return item;
            }

            return null;
        }

        #region Data Access

        [Serializable]
        class Criteria : CriteriaBase<Criteria>
        {
            public Guid[] Ids { get; private set; }

            /// <summary>
            /// A null ids array becomes an empty array, so the query's Contains matches nothing and
            /// the fetched list is empty instead of failing.
            /// </summary>
            public Criteria(Guid[] ids)
            {
                if (ids == null)
                    ids = new Guid[] { };
                    
                Ids = ids;
            }
        }

        public static GenericObjectNameList GetList(Guid[] ids)
        {
            return DataPortal.Fetch<GenericObjectNameList>(new Criteria(ids));
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            // Suppresses change notifications while the list is being filled. They are switched
            // back on once the fill is done.
            RaiseListChangedEvents = false;

            using (var dbContextManager = Csla.Data.EntityFrameworkCore.DbContextManager<DalEf.EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
            {
                var ids = criteria.Ids;

				// Each object is projected together with its sort-order-zero property.
				// FirstOrDefault yields null for objects that have no such property.
				var list = dbContextManager.DbContext.GenericObjects.Where(g => ids.Contains(g.Id)).Select(g => new
												{
													g.Id,
													g.GenericClassId,
													g.Name,
													Property = g.GenericObjectProperties.Where(p => p.GenericClassProperty.SortOrder == 0).Select(p => (
															new
															{
																p.GenericObjectId,
																DataType = (DataTypeEnum)p.GenericClassProperty.PropertyType.DataType,
																p.BoolValue,
																p.IntegerValue,
																p.DecimalValue,
																p.StringValue,
																p.DateTimeValue,
																p.GuidValue
															})).FirstOrDefault()
												}).ToArray();

				// The base list refuses Add while read-only, so it is opened only for the duration
				// of the fill.
				IsReadOnly = false;

                foreach (var item in list)
                {
                    var p = item.Property;
                    // Objects without a sort-order-zero property get the name-only overload, which
                    // leaves HasProperty false.
                    if (p == null)
                    {
						var info = Csla.DataPortal.FetchChild<GenericObjectNameInfo>(item.Id, item.GenericClassId, item.Name);
						Add(info);
					}
                    else
                    {
						var info = Csla.DataPortal.FetchChild<GenericObjectNameInfo>(
							item.Id, item.GenericClassId, item.Name, p.DataType, p.BoolValue, p.IntegerValue, p.DecimalValue, p.StringValue, p.DateTimeValue, p.GuidValue);
						Add(info);
					}
				}

				// Restores read-only before returning, so callers cannot change the fetched list.
				IsReadOnly = true;

			}


			RaiseListChangedEvents = true;
        }

        #endregion
    }
}
