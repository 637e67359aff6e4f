/*
 * Holds one editable property type (a name, a data type, an optional categorical type id and a
 * unit type id) and saves it as a child row through Entity Framework. The DataType setter, the
 * CategoricalDataTypeId setter and CategoricalDataTypeIdRule work together: the categorical id
 * stays empty unless DataType is Categorical, and it is required when DataType is Categorical.
 * Objects come from the two factory methods, which reach Child_Create or Child_Fetch through the
 * child data portal. The parent list then drives Child_Insert, Child_Update or Child_DeleteSelf.
 * SetData maps the fields to the entity for both insert and update, and m_lastChanged carries the
 * loaded value into the next update.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Csla;
using Csla.Data;
using Csla.Data.EntityFrameworkCore;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;
using Dravidor.Data.Ef;

namespace Dravidor.Cooperative.Business
{
  /// <summary>
  /// Editable child of PropertyTypes. A DataType of Categorical marks the type as categorical, and then
  /// CategoricalDataTypeId must name the categorical type.
  /// </summary>
  [Serializable]
  public class PropertyType : CoreBusinessBase<PropertyType>, IPropertyType
  {
    #region Variables and Properties

    /// <summary>
    /// Set once, by Child_Create or Child_Fetch, and exposed read-only through Id and the
    /// interface.
    /// </summary>
    Guid m_id;
    /// <summary>
    /// Taken from the entity on fetch, insert and update, and copied back onto the entity before an
    /// update.
    /// </summary>
    DateTime m_lastChanged;
    public static readonly Guid COMMENT_ID = new Guid("ec9b0bf9-3c78-4977-a957-3f2daa74869f");
    [DataObjectField(true, true)]
    public Guid Id { get { return GetProperty(IdProperty, m_id); } }
    public static readonly PropertyInfo<Guid> IdProperty = RP<Guid>(p => p.Id, StringsBiz.Id);

    Guid IPropertyType.PropertyTypeId { get { return m_id; } }

    string m_name = string.Empty;
    [Required, StringLength(50)]
    public string Name
    {
      get { return GetProperty(NameProperty, m_name); }
      set { SetProperty(NameProperty, ref m_name, value); }
    }
    public static readonly PropertyInfo<string> NameProperty = RP<string>(p => p.Name, StringsBiz.Name);

    DataTypeEnum m_dataType = DataTypeEnum.Text;
    public DataTypeEnum DataType
    {
      get { return GetProperty(DataTypeProperty, m_dataType); }
      set
      {
        SetProperty(DataTypeProperty, ref m_dataType, value);
        // Leaving Categorical clears the categorical id, so a basic data type never keeps a stale
        // category.
        if (m_dataType != DataTypeEnum.Categorical)
          CategoricalDataTypeId = Guid.Empty;
        // IsDataTypeCategorical has no setter and is computed from m_dataType, so its change
        // notification is raised here for bindings to refresh it.
        OnPropertyChanged(IsDataTypeCategoricalProperty);
      }
    }
    public static readonly PropertyInfo<DataTypeEnum> DataTypeProperty = RP<DataTypeEnum>(p => p.DataType, StringsBiz.DataType);


    public bool IsDataTypeCategorical { get { return m_dataType == DataTypeEnum.Categorical; } }
    public static readonly PropertyInfo<bool> IsDataTypeCategoricalProperty = RP<bool>(p => p.IsDataTypeCategorical);

    Guid m_categoricalDataTypeId = Guid.Empty;
    public Guid CategoricalDataTypeId
    {
      get { return GetProperty(CategoricalDataTypeIdProperty, m_categoricalDataTypeId); }
      set
      {
        // An equal id returns before the categorical check and before SetProperty is reached.
        if (m_categoricalDataTypeId == value)
          return;
        // A non-empty id is ignored unless DataType is Categorical. Clearing to Guid.Empty is always
        // accepted, which is what the DataType setter relies on.
        if (m_dataType != DataTypeEnum.Categorical && value.IsNotEmpty())
          return;
        SetProperty(CategoricalDataTypeIdProperty, ref m_categoricalDataTypeId, value);
      }
    }
    public static readonly PropertyInfo<Guid> CategoricalDataTypeIdProperty = RP<Guid>(p => p.CategoricalDataTypeId, StringsScb.CategoricalDataType);

    string IPropertyType.CategoricalDataTypeName
    {
      get
      {
        // Both checks return an empty string without a lookup, e.g. for a Text type, or for a
        // Categorical type with no id chosen yet.
        if (m_dataType != DataTypeEnum.Categorical)
          return string.Empty;
        if (m_categoricalDataTypeId.IsEmpty())
          return string.Empty;
        return CategoricalDataType.GetName(m_categoricalDataTypeId);
      }
    }

    Guid m_unitTypeId = Guid.Empty;
    public Guid UnitTypeId
    {
      get { return GetProperty(UnitTypeIdProperty, m_unitTypeId); }
      set { SetProperty(UnitTypeIdProperty, ref m_unitTypeId, value); }
    }
    public static readonly PropertyInfo<Guid> UnitTypeIdProperty = RP<Guid>(p => p.UnitTypeId, StringsScb.UnitType);

    /// <summary>
    /// Unlike the categorical name, this lookup runs even when the unit type id is Guid.Empty.
    /// </summary>
    string IPropertyType.UnitTypeName { get { return UnitType.GetName(m_unitTypeId); } }

    #endregion

    #region Defaults Validations

    protected override void AddBusinessRules()
    {
      base.AddBusinessRules();
      // Dependency reruns the rules of CategoricalDataTypeIdProperty whenever DataType changes, so
      // the required error appears or clears as soon as the type switches to or from Categorical.
      BusinessRules.AddRule(new Dependency(DataTypeProperty, CategoricalDataTypeIdProperty));

      BusinessRules.AddRule(new UniqueValueRule<string>(NameProperty));

      BusinessRules.AddRule(new CategoricalDataTypeIdRule {PrimaryProperty = CategoricalDataTypeIdProperty});
    }
    /// <summary>
    /// Marks CategoricalDataTypeId as required only while DataType is Categorical. For basic data types
    /// it checks nothing.
    /// </summary>
    class CategoricalDataTypeIdRule : BusinessRule
    {
      protected override void Execute(IRuleContext context)
      {
        // The rule reads the target's private fields directly, seeing the values exactly as the
        // setters left them.
        var target = (PropertyType) context.Target;
        if (target.m_dataType != DataTypeEnum.Categorical)
          return;
        if (target.m_categoricalDataTypeId.IsEmpty())
          context.AddErrorResultRequiredRule(CategoricalDataTypeIdProperty);
      }
    }

    #endregion

    #region Factory Methods

    internal static PropertyType NewPropertyType()
    {
      // CreateChild runs Child_Create below on the new object.
      return DataPortal.CreateChild<PropertyType>();
    }

    internal static PropertyType GetPropertyType(DalEf.PropertyType data)
    {
      // FetchChild hands the entity to Child_Fetch below.
      return DataPortal.FetchChild<PropertyType>(data);
    }

    #endregion

    #region Data Access

    /// <summary>
    /// RunLocal lets creation run where it is called, since it needs no database: it only makes a
    /// new id and checks rules.
    /// </summary>
    [RunLocal]
    protected override void Child_Create()
    {
      m_id = Guid.NewGuid();
      // Checking rules at once makes a new object show its broken rules, such as an empty Name
      // failing Required, before anything is edited.
      BusinessRules.CheckRules();
    }

    void Child_Fetch(DalEf.PropertyType data)
    {
      m_id = data.Id;
      m_name = data.Name;
      // DataType is stored as a byte and cast to the enum here; SetData casts it back.
      m_dataType = (DataTypeEnum) data.DataType;
      // The entity's categorical id is nullable while the field is a plain Guid, so it is
      // converted on the way in and back in SetData.
      m_categoricalDataTypeId = data.CategoricalDataTypeId.ToValue();
      m_unitTypeId = data.UnitTypeId;

      m_lastChanged = data.LastChanged;
    }

    void Child_Insert()
    {
      // GetManager with the same connection string reuses a context already open on this call
      // path, such as the one PropertyTypes.DataPortal_Update holds.
      using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
      {
        EfDbContext dbContext = ctx.DbContext;
        var data = new DalEf.PropertyType();
        SetData(data);
        dbContext.PropertyTypes.Add(data);
        // Each child saves its own row here, one SaveChanges call per insert.
        dbContext.SaveChanges();
        m_lastChanged = data.LastChanged;
      }
    }

    void Child_Update()
    {
      using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
      {
        EfDbContext dbContext = ctx.DbContext;
        // The row is not loaded first; a fresh entity is built from the fields and attached as
        // modified, so every mapped column is written.
        var data = new DalEf.PropertyType();
        SetData(data);
        // SetData does not set LastChanged, so the value from the fetch or the last save is copied
        // on here.
        data.LastChanged = m_lastChanged;
        dbContext.AttachAsModified(data);
        dbContext.SaveChanges();
        m_lastChanged = data.LastChanged;
      }
    }

    void SetData(DalEf.PropertyType data)
    {
      data.Id = m_id;
      // The chained assignment trims the name and keeps the trimmed text in the object as well,
      // e.g. ' Depth ' is saved and kept as 'Depth'.
      data.Name = m_name = m_name.Trim();
      data.DataType = (byte) m_dataType;
      data.CategoricalDataTypeId = m_categoricalDataTypeId.ToNullable();
      data.UnitTypeId = m_unitTypeId;
    }


    void Child_DeleteSelf()
    {
      using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
      {
        var dbContext = ctx.DbContext;
        // Deletion goes by primary key alone, with no entity loaded first.
        dbContext.DeleteByPK<DalEf.PropertyType>(m_id);
      }
    }

    #endregion

    #region FriendlyName

    protected override string FriendlyNameSingular { get { return StringsScb.PropertyType; } }
    protected override string FriendlyNamePlural { get { return StringsScb.PropertyTypes; } }

    #endregion
  }
}
