/*
 * Represents one property of a generic class: the property type it uses, display details copied
 * from that type, value limits (an integer range, a decimal range or string lengths) and a
 * deprecated flag, saved as a row of GenericClassProperties through Entity Framework. Only the
 * limit pair that matches PropertyTypeDataType can be changed, and each setter moves the opposite
 * bound when the two would cross. New items get a fresh Id in Child_Create, and stored ones are
 * loaded in Child_Fetch. Child_Insert, Child_Update and Child_DeleteSelf write back through
 * SetData and carry LastChanged from one save to the next.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Csla;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Data.Ef;
using CsRules = Csla.Rules.CommonRules;
using CSLA = Csla;

namespace Dravidor.Cooperative.Business
{
  [Serializable]
  public class GenericClassProperty : SortOrderBusinessBase<GenericClassProperty>, IPropertyType
  {
    #region Properties
    public static readonly PropertyInfo<Guid> IdProperty = RP(p => p.Id, Dravidor.Business.StringsBiz.Id);
    public static readonly PropertyInfo<Guid> GenericClassIdProperty = RP(p => p.GenericClassId, StringsScb.GenericClass);
    public static readonly PropertyInfo<Guid> PropertyTypeIdProperty = RP(p => p.PropertyTypeId, StringsScb.PropertyType);
    public static readonly PropertyInfo<bool> IsDataTypeIntegerProperty =
      RP(p => p.IsDataTypeInteger);
    public static readonly PropertyInfo<bool> IsDataTypeDecimalProperty =
      RP(p => p.IsDataTypeDecimal);
    public static readonly PropertyInfo<bool> IsDataTypeStringProperty =
      RP(p => p.IsDataTypeString);
    public static readonly PropertyInfo<bool> IsDataTypeIntegerDecimalOrStringProperty =
      RP(p => p.IsDataTypeIntegerDecimalOrString);
    public static readonly PropertyInfo<long> MinIntegerValueProperty = RP(p => p.MinIntegerValue, StringsScb.MinIntegerValue);
    public static readonly PropertyInfo<long> MaxIntegerValueProperty = RP(p => p.MaxIntegerValue, StringsScb.MaxIntegerValue);
    public static readonly PropertyInfo<double> MinDecimalValueProperty = RP(p => p.MinDecimalValue, StringsScb.MinDecimalValue);
    public static readonly PropertyInfo<double> MaxDecimalValueProperty = RP(p => p.MaxDecimalValue, StringsScb.MaxDecimalValue);
    public static readonly PropertyInfo<int> MinStringLengthProperty = RP(p => p.MinStringLength, StringsScb.MinStringLength);
    public static readonly PropertyInfo<int> MaxStringLengthProperty = RP(p => p.MaxStringLength, StringsScb.MaxStringLength);
    public static readonly PropertyInfo<string> MinimumProperty = RP(p => p.Minimum, Dravidor.Business.StringsBiz.Minimum);
    public static readonly PropertyInfo<string> MaximumProperty = RP(p => p.Maximum, Dravidor.Business.StringsBiz.Maximum);
    public static readonly PropertyInfo<bool> IsDeprecatedProperty = RP(p => p.IsDeprecated, StringsScb.Deprecated);

    /// <summary>
    /// Backing fields read through GetProperty. m_lastChanged is never exposed; it is only
    /// exchanged with the stored row.
    /// </summary>
    private Guid m_id;
    private Guid m_genericClassId;
    private Guid m_propertyTypeId;
    private DateTime m_lastChanged;

    protected override string FriendlyNameSingular { get { return Dravidor.Business.StringsBiz.Property; } }
    protected override string FriendlyNamePlural { get { return Dravidor.Business.StringsBiz.Properties; } }

    /// <summary>
    /// Details of the property type, copied in by Child_Create or Child_Fetch; SetData never writes
    /// them back.
    /// </summary>
    public string PropertyTypeName { get; private set; }
    public DataTypeEnum PropertyTypeDataType { get; private set; }
    public Guid CategoricalDataTypeId { get; private set; }
    public string CategoricalDataTypeName { get; private set; }
    public bool CategoricalDataTypeIsFlags { get; private set; }
    public string UnitTypeName { get; private set; }
    public string UnitTypeSymbol { get; private set; }

    /// <summary>
    /// Returns the categorical type name when there is one. Only an exact empty string falls back
    /// to the friendly name of PropertyTypeDataType.
    /// </summary>
    public string DataTypeOrCategoricalDataTypeName
    {
      get
      {
        if (CategoricalDataTypeName != String.Empty) return CategoricalDataTypeName;
        return PropertyTypeDataType.GetFriendlyName();
      }
    }

    /// <summary>
    /// These explicit interface members let this object act as an IPropertyType itself, for example
    /// as the source passed to AddNew or Child_Create.
    /// </summary>
    string IPropertyType.Name
    {
      get { return PropertyTypeName; }
    }

    DataTypeEnum IPropertyType.DataType
    {
      get { return PropertyTypeDataType; }
    }

    [System.ComponentModel.DataObjectField(true, true)]
    public Guid Id
    {
      get { return GetProperty(IdProperty, m_id); }
    }

    public Guid GenericClassId
    {
      get { return GetProperty(GenericClassIdProperty, m_genericClassId); }
    }

    public GenericClassProperties GenericClassProperties
    {
      get { return Parent as GenericClassProperties; }
    }

    /// <summary>
    /// Walks up two levels, to this item's list and then to the list's GenericClass, and returns
    /// null when the item is not in a list.
    /// </summary>
    public GenericClass GenericClass
    {
      get {
        var parent = GenericClassProperties;
        if (parent != null) return parent.GenericClass;

        return null;
      }
    }

    public Guid PropertyTypeId
    {
      get { return GetProperty(PropertyTypeIdProperty, m_propertyTypeId); }
    }

    public bool IsDataTypeInteger
    {
      get { return PropertyTypeDataType == DataTypeEnum.Integer; }
    }

    public bool IsDataTypeDecimal
    {
      get { return PropertyTypeDataType == DataTypeEnum.Decimal; }
    }

    public bool IsDataTypeString
    {
      get { return PropertyTypeDataType.IsString(); }
    }

    /// <summary>
    /// Only these three data types have limits that can be edited; for any other type, Minimum and
    /// Maximum return an empty string.
    /// </summary>
    public bool IsDataTypeIntegerDecimalOrString
    {
      get { return IsDataTypeInteger || IsDataTypeDecimal || IsDataTypeString; }
    }

    private long m_minIntegerValue = 0;
    public long MinIntegerValue
    {
      get { return GetProperty(MinIntegerValueProperty, m_minIntegerValue); }
      set
      {
        // If the data type is not Integer, the change is silently ignored. An equal value returns
        // before SetProperty, so the object is not marked as changed.
        if (!IsDataTypeInteger) return;
        if (m_minIntegerValue == value) return;
        SetProperty(MinIntegerValueProperty, ref m_minIntegerValue, value);
        // Raising the minimum above the maximum lifts the maximum as well: with min 0 and max 10,
        // setting min to 15 leaves both at 15. The nested MaxIntegerValue set does not call back
        // here, because 15 is not below the new min.
        if (value > m_maxIntegerValue) MaxIntegerValue = value;
        // Minimum is computed from the fields, so its change notice has to be raised here by hand.
        OnPropertyChanged(MinimumProperty);
      }
    }

    private long m_maxIntegerValue = 1000000;
    public long MaxIntegerValue
    {
      get { return GetProperty(MaxIntegerValueProperty, m_maxIntegerValue); }
      set
      {
        if (!IsDataTypeInteger) return;
        if (m_maxIntegerValue == value) return;
        SetProperty(MaxIntegerValueProperty, ref m_maxIntegerValue, value);
        // Lowering the maximum below the minimum pulls the minimum down with it: with min 5,
        // setting max to 2 leaves both at 2.
        if (value < m_minIntegerValue) MinIntegerValue = value;
        OnPropertyChanged(MaximumProperty);
      }
    }

    private double m_minDecimalValue = 0;
    public double MinDecimalValue
    {
      get { return GetProperty(MinDecimalValueProperty, m_minDecimalValue); }
      set
      {
        // Uses the same guards and the same min/max coupling as the integer pair, applied to the
        // decimal limits.
        if (!IsDataTypeDecimal) return;
        if (m_minDecimalValue == value) return;
        SetProperty(MinDecimalValueProperty, ref m_minDecimalValue, value);
        if (value > m_maxDecimalValue) MaxDecimalValue = value;
        OnPropertyChanged(MinimumProperty);
      }
    }

    private double m_maxDecimalValue = 1000000;
    public double MaxDecimalValue
    {
      get { return GetProperty(MaxDecimalValueProperty, m_maxDecimalValue); }
      set
      {
        if (!IsDataTypeDecimal) return;
        if (m_maxDecimalValue == value) return;
        SetProperty(MaxDecimalValueProperty, ref m_maxDecimalValue, value);
        if (value < m_minDecimalValue) MinDecimalValue = value;
        OnPropertyChanged(MaximumProperty);
      }
    }

    private int m_minStringLength = 0;
    public int MinStringLength
    {
      get { return GetProperty(MinStringLengthProperty, m_minStringLength); }
      set
      {
        // String limits apply to every data type that IsString accepts, not to a single enum
        // value.
        if (!IsDataTypeString) return;
        if (m_minStringLength == value) return;
        SetProperty(MinStringLengthProperty, ref m_minStringLength, value);
        if (value > m_maxStringLength) MaxStringLength = value;
        OnPropertyChanged(MinimumProperty);
      }
    }

    private int m_maxStringLength = 1000000;
    public int MaxStringLength
    {
      get { return GetProperty(MaxStringLengthProperty, m_maxStringLength); }
      set
      {
        if (!IsDataTypeString) return;
        if (m_maxStringLength == value) return;
        SetProperty(MaxStringLengthProperty, ref m_maxStringLength, value);
        // Unlike the other pairs, the minimum only follows when the new maximum is at least 1.
        // With min 5, setting max to 3 makes both 3, but setting max to 0 leaves min at 5 and max
        // at 0, and the MinValue rule on MaxStringLength then reports the 0.
        if (value >= 1 && value < m_minStringLength) MinStringLength = value;
        OnPropertyChanged(MaximumProperty);
      }
    }

    public string Minimum
    {
      get
      {
        // Reads the backing fields directly and formats them with ToString under the current
        // culture. The type is tested in the order Integer, Decimal, then String.
        if (IsDataTypeInteger) return m_minIntegerValue.ToString();
        if (IsDataTypeDecimal) return m_minDecimalValue.ToString();
        if (IsDataTypeString) return m_minStringLength.ToString();
        return string.Empty;
      }
    }

    public string Maximum
    {
      get
      {
        if (IsDataTypeInteger) return m_maxIntegerValue.ToString();
        if (IsDataTypeDecimal) return m_maxDecimalValue.ToString();
        if (IsDataTypeString) return m_maxStringLength.ToString();
        return string.Empty;
      }
    }

    private bool m_isDeprecated = false;
    public bool IsDeprecated
    {
      get { return GetProperty(IsDeprecatedProperty, m_isDeprecated); }
      set { SetProperty(IsDeprecatedProperty, ref m_isDeprecated, value); }
    }
    #endregion

    #region Methods
    public override string ToString()
    {
      return PropertyTypeName;
    }

    protected override void AddBusinessRules()
    {
      base.AddBusinessRules();
      // The minimum string length may not be negative and the maximum must be at least 1. The
      // integer and decimal bounds have no rules here.
      BusinessRules.AddRule(new CsRules.MinValue<int>(MinStringLengthProperty, 0));
      BusinessRules.AddRule(new CsRules.MinValue<int>(MaxStringLengthProperty, 1));
    }
    #endregion

    #region Factory Methods

    internal static GenericClassProperty NewGenericClassProperty(IPropertyType propertyTypeInfo)
    {
      return CSLA.DataPortal.CreateChild<GenericClassProperty>(propertyTypeInfo);
    }

    internal static GenericClassProperty GetGenericClassProperty(GenericClassPropertyData data)
    {
      return CSLA.DataPortal.FetchChild<GenericClassProperty>(data);
    }
    #endregion

    #region Child Data Access
    /// <summary>
    /// Runs on the client with no database call. It assigns a new Guid Id and copies the type
    /// details; GenericClassId stays empty until Child_Insert sets it, and the limits keep their
    /// field defaults of 0 and 1000000.
    /// </summary>
    [RunLocal]
    private void Child_Create(IPropertyType propertyTypeInfo)
    {
      m_id = Guid.NewGuid();
      m_propertyTypeId = propertyTypeInfo.PropertyTypeId;
      PropertyTypeName = propertyTypeInfo.Name;
      PropertyTypeDataType = propertyTypeInfo.DataType;
      CategoricalDataTypeName = propertyTypeInfo.CategoricalDataTypeName;
      UnitTypeName = propertyTypeInfo.UnitTypeName;
      // When the source is another GenericClassProperty, its deprecated flag is copied too, but
      // its limits are not.
      var genericClassProperty = propertyTypeInfo as GenericClassProperty;
      if (genericClassProperty != null) m_isDeprecated = genericClassProperty.m_isDeprecated;

      // Checks the rules once, so the broken-rule state of a new object matches its default
      // values.
      BusinessRules.CheckRules();
    }

    /// <summary>
    /// Takes every stored column from the EF row and the type details from the other fields of the
    /// data object. CategoricalDataTypeId, CategoricalDataTypeIsFlags and UnitTypeSymbol are set
    /// only on this path, never by Child_Create.
    /// </summary>
    private void Child_Fetch(GenericClassPropertyData data)
    {
      Dravidor.Cooperative.DalEf.GenericClassProperty genericClassProperty = data.GenericClassProperty;
      m_id = genericClassProperty.Id;
      m_genericClassId = genericClassProperty.GenericClassId;
      m_propertyTypeId = genericClassProperty.PropertyTypeId;
      m_minIntegerValue = genericClassProperty.MinIntegerValue;
      m_maxIntegerValue = genericClassProperty.MaxIntegerValue;
      m_minDecimalValue = genericClassProperty.MinDecimalValue;
      m_maxDecimalValue = genericClassProperty.MaxDecimalValue;
      m_minStringLength = genericClassProperty.MinStringLength;
      m_maxStringLength = genericClassProperty.MaxStringLength;
      m_isDeprecated = genericClassProperty.IsDeprecated;
      // m_sortOrder belongs to the sort-order base class, and SetData saves it again.
      m_sortOrder = genericClassProperty.SortOrder;
      m_lastChanged = genericClassProperty.LastChanged;
      PropertyTypeName = data.PropertyTypeName;
      PropertyTypeDataType = data.PropertyTypeDataType;
      CategoricalDataTypeId = data.CategoricalDataTypeId.ToValue();
      CategoricalDataTypeName = data.CategoricalDataTypeName;
      CategoricalDataTypeIsFlags = data.CategoricalDataTypeIsFlags;
      UnitTypeName = data.UnitTypeName;
      UnitTypeSymbol = data.UnitTypeSymbol;
    }

    private void Child_Insert(GenericClass genericClass)
    {
      // The parent's Id is taken only at insert time, so an item created in memory is linked to
      // its class when it is first saved.
      m_genericClassId = genericClass.Id;
      using (var dbContextManager = CSLA.Data.EntityFrameworkCore.DbContextManager<Dravidor.Cooperative.DalEf.EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
      {
        var context = dbContextManager.DbContext;
        Dravidor.Cooperative.DalEf.GenericClassProperty genericClassPropertyEf = new Dravidor.Cooperative.DalEf.GenericClassProperty();
        SetData(genericClassPropertyEf);
        context.GenericClassProperties.Add(genericClassPropertyEf);
        context.SaveChanges();
        // LastChanged is read back from the entity after SaveChanges and kept for the next
        // Child_Update.
        m_lastChanged = genericClassPropertyEf.LastChanged;
      }
    }

    private void Child_Update(GenericClass genericClass)
    {
      // Only an item whose own fields have changed is written; an unchanged item makes no database
      // call.
      if (IsSelfDirty)
      {
        using (var dbContextManager = CSLA.Data.EntityFrameworkCore.DbContextManager<Dravidor.Cooperative.DalEf.EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
        {
          var context = dbContextManager.DbContext;
          // A new entity is filled from the fields and attached as modified instead of being
          // loaded from the database first.
          Dravidor.Cooperative.DalEf.GenericClassProperty genericClassPropertyEf = new Dravidor.Cooperative.DalEf.GenericClassProperty();
          SetData(genericClassPropertyEf);
          // SetData does not copy LastChanged, so it is set here to the value from the last fetch
          // or save.
          genericClassPropertyEf.LastChanged = m_lastChanged;
          context.AttachAsModified(genericClassPropertyEf);
          context.SaveChanges();
          m_lastChanged = genericClassPropertyEf.LastChanged;
        }
      }
    }
    /// <summary>
    /// Copies every stored field onto an EF entity. LastChanged and the property type details are
    /// left out.
    /// </summary>
    private void SetData(Dravidor.Cooperative.DalEf.GenericClassProperty data)
    {
      data.Id = m_id;
      data.GenericClassId = m_genericClassId;
      data.PropertyTypeId = m_propertyTypeId;
      data.MinIntegerValue = m_minIntegerValue;
      data.MaxIntegerValue = m_maxIntegerValue;
      data.MinDecimalValue = m_minDecimalValue;
      data.MaxDecimalValue = m_maxDecimalValue;
      data.MinStringLength = m_minStringLength;
      data.MaxStringLength = m_maxStringLength;
      data.IsDeprecated = m_isDeprecated;
      data.SortOrder = m_sortOrder;
    }

    private void Child_DeleteSelf()
    {
      using (var dbContextManager = CSLA.Data.EntityFrameworkCore.DbContextManager<Dravidor.Cooperative.DalEf.EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
      {
        // Deletes the stored row by its Id alone, without loading it first.
        dbContextManager.DbContext.DeleteByPK<Dravidor.Cooperative.DalEf.GenericClassProperty>(m_id);
      }
    }
    #endregion
  }
}
