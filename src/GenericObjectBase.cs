/*
 * Gives CSLA business objects a shared base that wraps one GenericObject record and exposes its
 * fields through fixed numbered slots. The wrapped object is loaded into GenericObjectProperty by
 * Create or Fetch, and Id, Name, ToString and CopyFrom all read or write through it, so none of
 * them may be used before one of those loads has run. Fifty object-typed properties map slot N to
 * the N-th entry of GenericObject.Properties: each getter or setter passes its registered property
 * info to GetGenericObjectProperty, which parses N from the name, and GetValue or SetValue then
 * convert the value. Root and child saves both hand off to the derived class's Insert and Update,
 * and deletes remove the wrapped record by its Id.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Core;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;

namespace Dravidor.Cooperative.Business
{
    /// <summary>
    /// The self-referencing constraint T : GenericObjectBase&lt;T&gt; types the RegisterProperty
    /// lambdas below to the concrete subclass, so a derived class must pass itself as T.
    /// </summary>
    [Serializable]
    public abstract class GenericObjectBase<T> : CoreBusinessBase<T>, IGenericObject where T : GenericObjectBase<T>
    {
        /// <summary>
        /// Compared against the other object's Type in CopyFrom; a mismatch makes the copy a no-op.
        /// </summary>
        public abstract int Type { get; }
        public abstract Guid ParentId { get; }

        #region Business Methods

        /// <summary>
        /// Holds the wrapped record, set only through LoadProperty in Create and Fetch; it has no
        /// public setter.
        /// </summary>
        public static readonly PropertyInfo<GenericObject> GenericObjectProperty = RegisterProperty<GenericObject>(p => p.GenericObject, StringsScb.GenericObject);
        public GenericObject GenericObject { get { return GetProperty(GenericObjectProperty); } }

        /// <summary>
        /// The managed field is registered but the Id getter reads straight from the wrapped
        /// record, so the value always follows GenericObject.Id.
        /// </summary>
        public static readonly PropertyInfo<Guid> IdProperty = RegisterProperty<Guid>(p => p.Id, StringsBiz.Id);
        public Guid Id { get { return GenericObject.Id; } }

        public static readonly PropertyInfo<String> NameProperty = RP(p => p.Name, StringsBiz.Name);
        /// <summary>
        /// Reads and writes go to the wrapped record; the setter does not pass through this
        /// object's SetProperty.
        /// </summary>
        public string Name
        {
            get { return GenericObject.Name; }
            set { GenericObject.Name = value; }
        }

        /// <summary>
        /// Copies field values only between objects of the same Type and the same GenericClassId;
        /// if either differs it returns silently without signalling anything.
        /// </summary>
        public void CopyFrom(IGenericObject copyFrom, bool copyName)
        {
            if (Type != copyFrom.Type)
                return;
            if (GenericObject.GenericClassId != copyFrom.GenericObject.GenericClassId)
                return;
            // copyName decides whether the name is copied as well; the other flags are passed on
            // unchanged to the wrapped object's CopyFrom.
            GenericObject.CopyFrom(copyFrom.GenericObject, copyName, true);
        }

        public override string ToString()
        {
            return GenericObject.ToString();
        }
        #endregion

        #region Generic Object Properties

        /// <summary>
        /// Called by both the root and the child insert paths below, so one implementation serves
        /// both kinds of save.
        /// </summary>
        protected abstract void Insert();
        /// <summary>
        /// Called by both the root and the child update paths below, as Insert is.
        /// </summary>
        protected abstract void Update();

        #region Properties

        /// <summary>
        /// Each numbered slot follows the same pattern: the static PropertyInfo is only a key whose
        /// name ends in the slot number, and the value itself lives in the wrapped record's field
        /// list, not in this object's field manager.
        /// </summary>
        public static readonly PropertyInfo<object> Property00Property = RegisterProperty<object>(p => p.Property00);
        /// <summary>
        /// Reads the field at index 0; it yields null when the wrapped record has no fields.
        /// </summary>
        public object Property00
        {
            get { return GetValue(Property00Property); }
            set { SetValue(Property00Property, value); }
        }

        /// <summary>
        /// The digits in the lambda's member name are what GetGenericObjectProperty parses, so
        /// renaming a slot changes which field it reaches.
        /// </summary>
        public static readonly PropertyInfo<object> Property01Property = RegisterProperty<object>(p => p.Property01);
        public object Property01
        {
            get { return GetValue(Property01Property); }
            set { SetValue(Property01Property, value); }
        }

        public static readonly PropertyInfo<object> Property02Property = RegisterProperty<object>(p => p.Property02);
        public object Property02
        {
            get { return GetValue(Property02Property); }
            set { SetValue(Property02Property, value); }
        }

        public static readonly PropertyInfo<object> Property03Property = RegisterProperty<object>(p => p.Property03);
        public object Property03
        {
            get { return GetValue(Property03Property); }
            set { SetValue(Property03Property, value); }
        }

        public static readonly PropertyInfo<object> Property04Property = RegisterProperty<object>(p => p.Property04);
        public object Property04
        {
            get { return GetValue(Property04Property); }
            set { SetValue(Property04Property, value); }
        }

        public static readonly PropertyInfo<object> Property05Property = RegisterProperty<object>(p => p.Property05);
        public object Property05
        {
            get { return GetValue(Property05Property); }
            set { SetValue(Property05Property, value); }
        }

        public static readonly PropertyInfo<object> Property06Property = RegisterProperty<object>(p => p.Property06);
        public object Property06
        {
            get { return GetValue(Property06Property); }
            set { SetValue(Property06Property, value); }
        }

        public static readonly PropertyInfo<object> Property07Property = RegisterProperty<object>(p => p.Property07);
        public object Property07
        {
            get { return GetValue(Property07Property); }
            set { SetValue(Property07Property, value); }
        }

        public static readonly PropertyInfo<object> Property08Property = RegisterProperty<object>(p => p.Property08);
        public object Property08
        {
            get { return GetValue(Property08Property); }
            set { SetValue(Property08Property, value); }
        }

        public static readonly PropertyInfo<object> Property09Property = RegisterProperty<object>(p => p.Property09);
        public object Property09
        {
            get { return GetValue(Property09Property); }
            set { SetValue(Property09Property, value); }
        }

        public static readonly PropertyInfo<object> Property10Property = RegisterProperty<object>(p => p.Property10);
        public object Property10
        {
            get { return GetValue(Property10Property); }
            set { SetValue(Property10Property, value); }
        }

        public static readonly PropertyInfo<object> Property11Property = RegisterProperty<object>(p => p.Property11);
        public object Property11
        {
            get { return GetValue(Property11Property); }
            set { SetValue(Property11Property, value); }
        }

        public static readonly PropertyInfo<object> Property12Property = RegisterProperty<object>(p => p.Property12);
        public object Property12
        {
            get { return GetValue(Property12Property); }
            set { SetValue(Property12Property, value); }
        }

        public static readonly PropertyInfo<object> Property13Property = RegisterProperty<object>(p => p.Property13);
        public object Property13
        {
            get { return GetValue(Property13Property); }
            set { SetValue(Property13Property, value); }
        }

        public static readonly PropertyInfo<object> Property14Property = RegisterProperty<object>(p => p.Property14);
        public object Property14
        {
            get { return GetValue(Property14Property); }
            set { SetValue(Property14Property, value); }
        }

        public static readonly PropertyInfo<object> Property15Property = RegisterProperty<object>(p => p.Property15);
        public object Property15
        {
            get { return GetValue(Property15Property); }
            set { SetValue(Property15Property, value); }
        }

        public static readonly PropertyInfo<object> Property16Property = RegisterProperty<object>(p => p.Property16);
        public object Property16
        {
            get { return GetValue(Property16Property); }
            set { SetValue(Property16Property, value); }
        }

        public static readonly PropertyInfo<object> Property17Property = RegisterProperty<object>(p => p.Property17);
        public object Property17
        {
            get { return GetValue(Property17Property); }
            set { SetValue(Property17Property, value); }
        }

        public static readonly PropertyInfo<object> Property18Property = RegisterProperty<object>(p => p.Property18);
        public object Property18
        {
            get { return GetValue(Property18Property); }
            set { SetValue(Property18Property, value); }
        }

        public static readonly PropertyInfo<object> Property19Property = RegisterProperty<object>(p => p.Property19);
        public object Property19
        {
            get { return GetValue(Property19Property); }
            set { SetValue(Property19Property, value); }
        }

        public static readonly PropertyInfo<object> Property20Property = RegisterProperty<object>(p => p.Property20);
        public object Property20
        {
            get { return GetValue(Property20Property); }
            set { SetValue(Property20Property, value); }
        }

        public static readonly PropertyInfo<object> Property21Property = RegisterProperty<object>(p => p.Property21);
        public object Property21
        {
            get { return GetValue(Property21Property); }
            set { SetValue(Property21Property, value); }
        }

        public static readonly PropertyInfo<object> Property22Property = RegisterProperty<object>(p => p.Property22);
        public object Property22
        {
            get { return GetValue(Property22Property); }
            set { SetValue(Property22Property, value); }
        }

        public static readonly PropertyInfo<object> Property23Property = RegisterProperty<object>(p => p.Property23);
        public object Property23
        {
            get { return GetValue(Property23Property); }
            set { SetValue(Property23Property, value); }
        }

        public static readonly PropertyInfo<object> Property24Property = RegisterProperty<object>(p => p.Property24);
        public object Property24
        {
            get { return GetValue(Property24Property); }
            set { SetValue(Property24Property, value); }
        }

        public static readonly PropertyInfo<object> Property25Property = RegisterProperty<object>(p => p.Property25);
        public object Property25
        {
            get { return GetValue(Property25Property); }
            set { SetValue(Property25Property, value); }
        }

        public static readonly PropertyInfo<object> Property26Property = RegisterProperty<object>(p => p.Property26);
        public object Property26
        {
            get { return GetValue(Property26Property); }
            set { SetValue(Property26Property, value); }
        }

        public static readonly PropertyInfo<object> Property27Property = RegisterProperty<object>(p => p.Property27);
        public object Property27
        {
            get { return GetValue(Property27Property); }
            set { SetValue(Property27Property, value); }
        }

        public static readonly PropertyInfo<object> Property28Property = RegisterProperty<object>(p => p.Property28);
        public object Property28
        {
            get { return GetValue(Property28Property); }
            set { SetValue(Property28Property, value); }
        }

        public static readonly PropertyInfo<object> Property29Property = RegisterProperty<object>(p => p.Property29);
        public object Property29
        {
            get { return GetValue(Property29Property); }
            set { SetValue(Property29Property, value); }
        }

        public static readonly PropertyInfo<object> Property30Property = RegisterProperty<object>(p => p.Property30);
        public object Property30
        {
            get { return GetValue(Property30Property); }
            set { SetValue(Property30Property, value); }
        }

        public static readonly PropertyInfo<object> Property31Property = RegisterProperty<object>(p => p.Property31);
        public object Property31
        {
            get { return GetValue(Property31Property); }
            set { SetValue(Property31Property, value); }
        }

        public static readonly PropertyInfo<object> Property32Property = RegisterProperty<object>(p => p.Property32);
        public object Property32
        {
            get { return GetValue(Property32Property); }
            set { SetValue(Property32Property, value); }
        }

        public static readonly PropertyInfo<object> Property33Property = RegisterProperty<object>(p => p.Property33);
        public object Property33
        {
            get { return GetValue(Property33Property); }
            set { SetValue(Property33Property, value); }
        }

        public static readonly PropertyInfo<object> Property34Property = RegisterProperty<object>(p => p.Property34);
        public object Property34
        {
            get { return GetValue(Property34Property); }
            set { SetValue(Property34Property, value); }
        }

        public static readonly PropertyInfo<object> Property35Property = RegisterProperty<object>(p => p.Property35);
        public object Property35
        {
            get { return GetValue(Property35Property); }
            set { SetValue(Property35Property, value); }
        }

        public static readonly PropertyInfo<object> Property36Property = RegisterProperty<object>(p => p.Property36);
        public object Property36
        {
            get { return GetValue(Property36Property); }
            set { SetValue(Property36Property, value); }
        }

        public static readonly PropertyInfo<object> Property37Property = RegisterProperty<object>(p => p.Property37);
        public object Property37
        {
            get { return GetValue(Property37Property); }
            set { SetValue(Property37Property, value); }
        }

        public static readonly PropertyInfo<object> Property38Property = RegisterProperty<object>(p => p.Property38);
        public object Property38
        {
            get { return GetValue(Property38Property); }
            set { SetValue(Property38Property, value); }
        }

        public static readonly PropertyInfo<object> Property39Property = RegisterProperty<object>(p => p.Property39);
        public object Property39
        {
            get { return GetValue(Property39Property); }
            set { SetValue(Property39Property, value); }
        }

        public static readonly PropertyInfo<object> Property40Property = RegisterProperty<object>(p => p.Property40);
        public object Property40
        {
            get { return GetValue(Property40Property); }
            set { SetValue(Property40Property, value); }
        }

        public static readonly PropertyInfo<object> Property41Property = RegisterProperty<object>(p => p.Property41);
        public object Property41
        {
            get { return GetValue(Property41Property); }
            set { SetValue(Property41Property, value); }
        }

        public static readonly PropertyInfo<object> Property42Property = RegisterProperty<object>(p => p.Property42);
        public object Property42
        {
            get { return GetValue(Property42Property); }
            set { SetValue(Property42Property, value); }
        }

        public static readonly PropertyInfo<object> Property43Property = RegisterProperty<object>(p => p.Property43);
        public object Property43
        {
            get { return GetValue(Property43Property); }
            set { SetValue(Property43Property, value); }
        }

        public static readonly PropertyInfo<object> Property44Property = RegisterProperty<object>(p => p.Property44);
        public object Property44
        {
            get { return GetValue(Property44Property); }
            set { SetValue(Property44Property, value); }
        }

        public static readonly PropertyInfo<object> Property45Property = RegisterProperty<object>(p => p.Property45);
        public object Property45
        {
            get { return GetValue(Property45Property); }
            set { SetValue(Property45Property, value); }
        }

        public static readonly PropertyInfo<object> Property46Property = RegisterProperty<object>(p => p.Property46);
        public object Property46
        {
            get { return GetValue(Property46Property); }
            set { SetValue(Property46Property, value); }
        }

        public static readonly PropertyInfo<object> Property47Property = RegisterProperty<object>(p => p.Property47);
        public object Property47
        {
            get { return GetValue(Property47Property); }
            set { SetValue(Property47Property, value); }
        }

        public static readonly PropertyInfo<object> Property48Property = RegisterProperty<object>(p => p.Property48);
        public object Property48
        {
            get { return GetValue(Property48Property); }
            set { SetValue(Property48Property, value); }
        }

        /// <summary>
        /// Slot 49 is the highest one; fields at index 50 and above cannot be reached through any
        /// numbered property.
        /// </summary>
        public static readonly PropertyInfo<object> Property49Property = RegisterProperty<object>(p => p.Property49);
        public object Property49
        {
            get { return GetValue(Property49Property); }
            set { SetValue(Property49Property, value); }
        }

        #endregion

        /// <summary>
        /// Prefix shared by every numbered property name; GetGenericObjectProperty strips it to
        /// find the index.
        /// </summary>
        private const string PROPERTY = "Property";

        /// <summary>
        /// Turns a registered property into the matching field of the wrapped record. Example: for
        /// "Property07" the prefix is removed, leaving "07", int.Parse gives 7, and properties[7]
        /// is returned if there are at least 8 fields. A name without the prefix, or an index past
        /// the end of the list, gives null. A name that has the prefix must end in digits only,
        /// since int.Parse is used.
        /// </summary>
        GenericObjectProperty GetGenericObjectProperty(IPropertyInfo propertyInfo)
        {
            var propertyName = propertyInfo.Name;
            if (!propertyName.StartsWith(PROPERTY))
                return null;
            var value = propertyName.Substring(PROPERTY.Length);
            int number = int.Parse(value);
            var properties = GenericObject.Properties;
            // With Count 7 and number 7 this returns null, because the highest valid index is 6.
            if(properties.Count <= number)
                return null;
            return properties[number];
        }

        /// <summary>
        /// Read path for every numbered property; a missing field reads as null rather than
        /// throwing.
        /// </summary>
        private object GetValue(IPropertyInfo propertyInfo)
        {
            var property = GetGenericObjectProperty(propertyInfo);
            if(property==null)
                return null;
            // Flags-type categorical fields return their display value instead of the raw stored
            // value.
            if (property.CategoricalDataTypeIsFlags)
                return property.GetDisplayValue();
            return property.GetValue();
        }

        /// <summary>
        /// Write path for every numbered property. The incoming object is converted to the storage
        /// type chosen by the field's data type. Input that cannot be converted leaves the stored
        /// value unchanged, and data types not listed here ignore the write. A null clears a text
        /// field.
        /// </summary>
        private void SetValue(IPropertyInfo propertyInfo, object value)
        {
            // A slot with no matching field ignores the write, so setting Property20 on a record
            // with 5 fields has no effect.
            var property = GetGenericObjectProperty(propertyInfo);
            if (property == null)
                return;
            switch (property.PropertyTypeDataType)
            {
                case DataTypeEnum.Date:
                    // Convert.ToDateTime turns a null into DateTime.MinValue, which is then
                    // stored; an unparseable string throws, and the catch keeps the old date.
                    try
                    {
                        property.DateTimeValue = Convert.ToDateTime(value);
                    }
                    catch {}
                    break;
                case DataTypeEnum.Text:
                case DataTypeEnum.MultilineText:
                case DataTypeEnum.Url:
                case DataTypeEnum.ImageUrl:
                    // Convert.ToString formats numbers and dates with the current culture, so a
                    // number written here is stored as its culture-formatted text.
                    property.StringValue = Convert.ToString(value);
                    break;
                case DataTypeEnum.Bool:
                case DataTypeEnum.BoolYesNo:
                case DataTypeEnum.BoolOnOff:
                    // Convert.ToBoolean accepts "true" or "false" in any letter case, and non-zero
                    // numbers map to true; any other string throws, and the old value is kept.
                    try
                    {
                        property.BoolValue = Convert.ToBoolean(value);
                    }
                    catch {}
                    break;
                case DataTypeEnum.Integer:
                case DataTypeEnum.Categorical:
                    long intValue;
                    // Going through a string first means only whole numbers succeed: the int 42
                    // stores 42, but the double 3.7 becomes "3.7", fails to parse, and leaves the
                    // value unchanged. A null becomes an empty string and also leaves the value
                    // unchanged.
                    if (Int64.TryParse(Convert.ToString(value), out intValue))
                        property.IntegerValue = intValue;
                    break;
                case DataTypeEnum.Decimal:
                    Double dblValue;
                    // Parsed with the current culture's number format, the same one
                    // Convert.ToString uses, so a Double passed in round-trips to the same value.
                    if (Double.TryParse(Convert.ToString(value), out dblValue))
                        property.DecimalValue = dblValue;
                    break;
                case DataTypeEnum.Guid:
                    Guid guidValue;
                    // Accepts a Guid or any string in a standard Guid format; anything else, null
                    // included, leaves the stored Guid unchanged.
                    if (Guid.TryParse(Convert.ToString(value), out guidValue))
                        property.GuidValue = guidValue;
                    break;
            }
        }

        /// <summary>
        /// Lists the numbered slots in use, each paired with the field's type name and the field
        /// itself, in field order. Only indices 0 to 49 have a slot, so a record with 53 fields
        /// yields 50 entries and the last three are left out.
        /// </summary>
        public PropertyInfoFriendlyName[] GetNumberedProperties()
        {
            var names = new List<PropertyInfoFriendlyName>();
            var properties = GenericObject.Properties;
            for (int i = 0; i < properties.Count; i++)
            {
                var property = properties[i];
                var name = property.PropertyTypeName;
                PropertyInfo<object> pi = null;
                // The slot for index i is picked from a fixed table, because the static
                // PropertyInfo fields cannot be indexed directly.
                switch (i)
                {
                    case 00: pi = Property00Property; break;
                    case 01: pi = Property01Property; break;
                    case 02: pi = Property02Property; break;
                    case 03: pi = Property03Property; break;
                    case 04: pi = Property04Property; break;
                    case 05: pi = Property05Property; break;
                    case 06: pi = Property06Property; break;
                    case 07: pi = Property07Property; break;
                    case 08: pi = Property08Property; break;
                    case 09: pi = Property09Property; break;
                    case 10: pi = Property10Property; break;
                    case 11: pi = Property11Property; break;
                    case 12: pi = Property12Property; break;
                    case 13: pi = Property13Property; break;
                    case 14: pi = Property14Property; break;
                    case 15: pi = Property15Property; break;
                    case 16: pi = Property16Property; break;
                    case 17: pi = Property17Property; break;
                    case 18: pi = Property18Property; break;
                    case 19: pi = Property19Property; break;
                    case 20: pi = Property20Property; break;
                    case 21: pi = Property21Property; break;
                    case 22: pi = Property22Property; break;
                    case 23: pi = Property23Property; break;
                    case 24: pi = Property24Property; break;
                    case 25: pi = Property25Property; break;
                    case 26: pi = Property26Property; break;
                    case 27: pi = Property27Property; break;
                    case 28: pi = Property28Property; break;
                    case 29: pi = Property29Property; break;
                    case 30: pi = Property30Property; break;
                    case 31: pi = Property31Property; break;
                    case 32: pi = Property32Property; break;
                    case 33: pi = Property33Property; break;
                    case 34: pi = Property34Property; break;
                    case 35: pi = Property35Property; break;
                    case 36: pi = Property36Property; break;
                    case 37: pi = Property37Property; break;
                    case 38: pi = Property38Property; break;
                    case 39: pi = Property39Property; break;
                    case 40: pi = Property40Property; break;
                    case 41: pi = Property41Property; break;
                    case 42: pi = Property42Property; break;
                    case 43: pi = Property43Property; break;
                    case 44: pi = Property44Property; break;
                    case 45: pi = Property45Property; break;
                    case 46: pi = Property46Property; break;
                    case 47: pi = Property47Property; break;
                    case 48: pi = Property48Property; break;
                    case 49: pi = Property49Property; break;
                }
                // Reached when i is 50 or more, since no case matches and pi stays null.
                if (pi == null)
                    continue;
                var pif = new PropertyInfoFriendlyName(pi, name, property);
                names.Add(pif);
            }
            return names.ToArray();
        }
        #endregion

        /// <summary>
        /// Builds a new wrapped record for the given class and parent. LoadProperty stores it
        /// without running rules, so CheckRules is then called to validate the new object.
        /// </summary>
        protected void Create(GenericClass genericClass, Guid parentGenericObjectId)
        {
            LoadProperty(GenericObjectProperty, GenericObject.NewGenericObject(genericClass, parentGenericObjectId));
            BusinessRules.CheckRules();
        }

        /// <summary>
        /// Loads an existing record by id through the given context; unlike Create, it does not run
        /// the business rules afterwards.
        /// </summary>
        protected void Fetch(EfDbContext db, Guid id)
        {
            LoadProperty(GenericObjectProperty, GenericObject.GetGenericObject(db, id));
        }

        #region Data Access

        /// <summary>
        /// A root save runs Insert inside a TransactionScope, so any failure inside it rolls back
        /// the whole insert.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            Insert();
        }

        /// <summary>
        /// The child path has no transaction attribute of its own and runs within whatever
        /// transaction the parent's save opened.
        /// </summary>
        protected void Child_Insert()
        {
            Insert();
        }

        /// <summary>
        /// Same as the root insert: Update runs inside its own TransactionScope.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            Update();
        }

        protected void Child_Update()
        {
            Update();
        }

        /// <summary>
        /// Saves the wrapped record through the child data portal with the same database context.
        /// ReadProperty is used so that the read skips authorization checks.
        /// </summary>
        protected void UpdateGenericObject(EfDbContext db)
        {
            DataPortal.UpdateChild(ReadProperty(GenericObjectProperty), db);
        }

        /// <summary>
        /// Deletes by the wrapped record's Id; no context is passed here, and this object's
        /// Delete... methods are not involved.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            GenericObject.DeleteGenericObject(GenericObject.Id);
        }

        /// <summary>
        /// Child deletes follow the same path as the root delete, calling DeleteGenericObject with
        /// the wrapped record's Id.
        /// </summary>
        protected void Child_DeleteSelf()
        {
            GenericObject.DeleteGenericObject(GenericObject.Id);
        }
        #endregion

        /// <summary>
        /// Gives the base class the singular and plural display names of the object, used in place
        /// of the type name.
        /// </summary>
        protected override string FriendlyNameSingular { get { return StringsScb.GenericObject; } }
        protected override string FriendlyNamePlural { get { return StringsScb.GenericObjects; } }
    }
}
