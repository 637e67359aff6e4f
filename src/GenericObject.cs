/*
 * GenericObject is a child business object that belongs to a generic class and may sit under a
 * parent object, with a Properties collection holding its property values. It is created from a
 * class and parent id, and fetched by one query that loads its property values and the class's
 * property definitions, both ordered by SortOrder. On insert or update, SetData copies the fields
 * into a data entity, the entity is saved, and the Properties child is saved afterwards. The
 * LastChanged value read at fetch or save is written back into the entity before an update is
 * attached. Deletion and reparenting run as separate data portal calls to database routines inside
 * a transaction scope.
 */
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using Csla;
using Csla.Data;
using Csla.Data.EntityFrameworkCore;
using Dravidor.Cooperative.DalEf;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Data;
using Dravidor.Data.Ef;

namespace Dravidor.Cooperative.Business
{
  [Serializable]
  public class GenericObject : CoreBusinessBase<GenericObject>, IHasId
  {
    /// <summary>
    /// Limit enforced on Name through the StringLength attribute.
    /// </summary>
    public const int NAME_MAX_LENGTH = 255;

    private string m_name = string.Empty;

    #region Business Methods

    #region Properties

    /// <summary>
    /// Set only in Child_Create or Child_Fetch, because Id has no setter.
    /// </summary>
    private Guid m_id;
    [System.ComponentModel.DataObjectField(true, true)]
    public Guid Id { get { return m_id; } }

    private Guid m_genericClassId;
    public Guid GenericClassId
    {
      get { return m_genericClassId; }
      private set { SetProperty(GenericClassIdProperty, ref m_genericClassId, value); }
    }

    /// <summary>
    /// A plain property, not a registered one, so changing it never marks the object dirty; it is
    /// filled by Child_Create, Child_Fetch and SetGenericClass.
    /// </summary>
    public string GenericClassName { get; private set; }
    public bool IsFolder { get { return GenericClass.IsFolder(m_genericClassId); } }
    /// <summary>
    /// Held as a Guid here but saved as a nullable column, converted with ToNullable in SetData and
    /// ToValue in Child_Fetch.
    /// </summary>
    private Guid m_parentGenericObjectId;
    public Guid ParentGenericObjectId
    {
      get { return GetProperty(ParentGenericObjectIdProperty, m_parentGenericObjectId); }
      set { SetProperty(ParentGenericObjectIdProperty, ref m_parentGenericObjectId, value); }
    }

    public IGenericObject IGenericObject { get { return Parent as IGenericObject; } }
    /// <summary>
    /// Comes from the parent when the parent implements IGenericObject, otherwise 0; SetData writes
    /// this value into the saved row.
    /// </summary>
    public int Type { get { var iGenericObject = IGenericObject; return iGenericObject != null ? iGenericObject.Type : 0; } }

    [Required, StringLength(NAME_MAX_LENGTH)]
    public string Name
    {
      get { return GetProperty(NameProperty, m_name); }
      set { SetProperty(NameProperty, ref m_name, value); }
    }

    /// <summary>
    /// Read back after each insert or update and assigned to the entity in Child_Update before it
    /// is attached.
    /// </summary>
    private DateTime m_lastChanged;

    public string NewGenericObjectName { get { return IsFolder ? string.Format(StringsBiz.NewObject, StringsBiz.Folder.ToLower()) : string.Format(StringsBiz.NewObject, StringsScb.GenericObject.ToLower()); } }

    /// <summary>
    /// For example, a name of "  " trims to empty, so a new object shows NewGenericObjectName and a
    /// saved one shows the generic label.
    /// </summary>
    public override string ToString()
    {
      var name = m_name.Trim();
      if (name != String.Empty)
        return name;
      return IsNew ? NewGenericObjectName : StringsScb.GenericObject;
    }

    #endregion

    #region Properties and Methods
    /// <summary>
    /// The name goes through the Name setter, so it is trimmed, marks the object dirty and runs its
    /// rules.
    /// </summary>
    public void CopyFrom(GenericObject copyFrom, bool copyName, bool copyFirstProperty = true)
    {
      if (copyName)
        Name = copyFrom.m_name.Trim();
      Properties.CopyFrom(copyFrom.Properties, copyFirstProperty);
    }

    /// <summary>
    /// Returning early when the class is unchanged keeps the current property values instead of
    /// rebuilding them from the class definition.
    /// </summary>
    public void SetGenericClass(GenericClass genericClass, GenericClassMap genericClassMap)
    {
      if (m_genericClassId == genericClass.Id)
        return;
      GenericClassId = genericClass.Id;
      GenericClassName = genericClass.Name;
      Properties.SetGenericClassProperties(genericClass.Properties, genericClassMap);
    }

    /// <summary>
    /// Maintains metadata about <see cref="Properties"/> child property.
    /// </summary>
    public static readonly PropertyInfo<GenericObjectProperties> PropertiesProperty = RegisterProperty<GenericObjectProperties>(p => p.Properties, StringsBiz.Properties, RelationshipTypes.Child);
    public GenericObjectProperties Properties { get { return GetProperty(PropertiesProperty); } }
    #endregion

    #region Validation Rules

    protected override void AddBusinessRules()
    {
      base.AddBusinessRules(); 
    }

    #endregion

    #region Factory Methods

    internal static GenericObject NewGenericObject(GenericClass genericClass, Guid parentGenericObjectId)
    {
      return DataPortal.CreateChild<GenericObject>(genericClass, parentGenericObjectId);
    }

    internal static GenericObject GetGenericObject(EfDbContext db, Guid id)
    {
      return DataPortal.FetchChild<GenericObject>(db, id);
    }

    public static void DeleteGenericObject(Guid id)
    {
      DataPortal.Delete<GenericObject>(id);
    }

    public async static System.Threading.Tasks.Task DeleteGenericObjectAsync(Guid id)
    {
      await DataPortal.DeleteAsync<GenericObject>(id);
    }

    /// <summary>
    /// RunLocal lets this create run where it is called, without a data portal round trip, and no
    /// database is used here.
    /// </summary>
    [RunLocal]
    private void Child_Create(GenericClass genericClass, Guid parentGenericObjectId)
    {
      // Fields are assigned directly, so none of them is marked dirty.
      m_id = Guid.NewGuid();
      m_genericClassId = genericClass.Id;
      m_parentGenericObjectId = parentGenericObjectId;
      GenericClassName = genericClass.Name;

      // Rules run against the empty initial name, so the Required rule leaves a new object invalid
      // until a name is set.
      BusinessRules.CheckRules();

      var genericObjectProperties = GenericObjectProperties.NewGenericObjectProperties(genericClass.Properties);
      LoadProperty(PropertiesProperty, genericObjectProperties);
    }

    private void Child_Fetch(EfDbContext db, Guid id)
    {
      // Single throws when no row has this id.
      var result = (from o in db.GenericObjects
                    select new { o, c = o.GenericClass })
                    .Where(h => h.o.Id == id)
                    .Select(h => new { GenericObject = h.o, GenericClassName = h.c.Name }).Single();

      // Values and class definitions are both ordered by the class property SortOrder, so the two
      // arrays come in the same order.
      var genericObjectProperties = result.GenericObject.GenericObjectProperties.OrderBy(p => p.GenericClassProperty.SortOrder).ToArray();
      var genericClassProperties = result.GenericObject.GenericClass.GenericClassProperties
        .Select(p => new { p, t = p.PropertyType })
        .Select(c => new { c.p, c.t, d = c.t.CategoricalDataType })
        .Select(c => new { c.p, c.t, c.d, u = c.t.UnitType })
        .OrderBy(c => c.p.SortOrder)
        .Select(c => new GenericClassPropertyData
        {
          GenericClassProperty = c.p,
          PropertyTypeId = c.t.Id,
          PropertyTypeDataType = (DataTypeEnum)c.t.DataType,
          PropertyTypeName = c.t.Name,
          CategoricalDataTypeId = c.t.CategoricalDataTypeId,
          CategoricalDataTypeName = c.d != null ? c.d.Name : string.Empty,
          CategoricalDataTypeIsFlags = c.d != null ? c.d.IsFlags : false,
          UnitTypeName = c.u.Name,
          UnitTypeSymbol = c.u.Symbol
        })
        .ToArray();

      var genericObject = result.GenericObject;
      m_id = genericObject.Id;
      m_genericClassId = genericObject.GenericClassId;
      m_parentGenericObjectId = genericObject.ParentGenericObjectId.ToValue();
      m_name = genericObject.Name;
      m_lastChanged = genericObject.LastChanged;
      GenericClassName = result.GenericClassName;

      LoadProperty(PropertiesProperty, GenericObjectProperties.GetGenericObjectProperties(genericObjectProperties, genericClassProperties));
    }

    /// <summary>
    /// Changes are saved before UpdateChildren so the parent row exists before its property rows
    /// are written, and LastChanged is read back from the saved entity.
    /// </summary>
    private void Child_Insert(EfDbContext db)
    {
      var genericObject = new Dravidor.Cooperative.DalEf.GenericObject();
      SetData(genericObject);
      db.GenericObjects.Add(genericObject);
      db.SaveChanges();
      m_lastChanged = genericObject.LastChanged;
      UpdateChildren(db);
    }

    private void Child_Update(EfDbContext db)
    {
      // IsSelfDirty looks only at this object's own fields, so an unchanged object skips its own
      // row but still saves its Properties.
      if (IsSelfDirty)
      {
        var genericObject = new Dravidor.Cooperative.DalEf.GenericObject();
        SetData(genericObject);
        // The LastChanged value from the last fetch or save goes into the attached entity, since
        // the new entity does not carry it otherwise.
        genericObject.LastChanged = m_lastChanged;
        db.AttachAsModified(genericObject);
        db.SaveChanges();
        m_lastChanged = genericObject.LastChanged;
      }
      UpdateChildren(db);
    }

    private void SetData(Dravidor.Cooperative.DalEf.GenericObject data)
    {
      data.Id = m_id;
      data.GenericClassId = m_genericClassId;
      data.ParentGenericObjectId = m_parentGenericObjectId.ToNullable();
      data.Type = this.Type;
      // The trimmed name is kept in the field as well as in the row, so the object matches what
      // was stored.
      data.Name = (m_name = m_name.Trim());
    }

    private void UpdateChildren(EfDbContext db)
    {
      // Properties is saved only when it is loaded in the field manager.
      if (FieldManager.FieldExists(PropertiesProperty))
        DataPortal.UpdateChild(ReadProperty(PropertiesProperty), this, db);
    }

    /// <summary>
    /// The delete routine runs inside a transaction scope.
    /// </summary>
    [Transactional(TransactionalTypes.TransactionScope)]
    private void DataPortal_Delete(Guid id)
    {
      using (var dbManager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
        dbManager.DbContext.GenericObjectDelete(id);
    }

    /// <summary>
    /// Command that moves an object under a new parent in the database without loading the object.
    /// </summary>
    [Serializable]
    private class CommandUpdateParentGenericObjectId : CslaCommandBase<CommandUpdateParentGenericObjectId>
    {
      public static void Execute(Guid id, Guid newParentGenericObjectId)
      {
        var cmd = new CommandUpdateParentGenericObjectId(id, newParentGenericObjectId);
        cmd = DataPortal.Execute(cmd);
      }

      public Guid Id { get; private set; }
      public Guid NewParentGenericObjectId { get; private set; }

      private void Create(Guid id, Guid newParentGenericObjectId)
      {
        Id = id;
        NewParentGenericObjectId = newParentGenericObjectId;
      }

      private CommandUpdateParentGenericObjectId(Guid id, Guid newParentGenericObjectId)
      {
        Create(id, newParentGenericObjectId);
      }

      /// <summary>
      /// Public parameterless constructor for the data portal; Execute uses the private
      /// constructor.
      /// </summary>
      public CommandUpdateParentGenericObjectId()
      {
      }

      /// <summary>
      /// The reparenting routine runs inside a transaction scope.
      /// </summary>
      [Transactional(TransactionalTypes.TransactionScope)]
      protected override void DataPortal_Execute()
      {
        using (var dbManager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
          dbManager.DbContext.GenericObjectUpdateParentGenericObjectId(Id, NewParentGenericObjectId);
      }
    }

    #endregion

    #region DataPortal Hooks

    protected override string FriendlyNameSingular { get { return StringsScb.GenericObject; } }
    protected override string FriendlyNamePlural { get { return StringsScb.GenericObjects; } }

    #endregion

    #endregion

    /// <summary>
    /// Registration metadata for the properties above, using the display names shown with each.
    /// </summary>
    public static readonly PropertyInfo<Guid> IdProperty = RP<Guid>(p => p.Id, StringsBiz.Id);
    public static readonly PropertyInfo<Guid> GenericClassIdProperty = RP<Guid>(p => p.GenericClassId, StringsScb.GenericClass);
    public static readonly PropertyInfo<string> GenericClassNameProperty = RP<string>(p => p.GenericClassName, StringsScb.GenericClass);
    public static readonly PropertyInfo<Guid> ParentGenericObjectIdProperty = RP<Guid>(p => p.ParentGenericObjectId, StringsBiz.Parent);
    public static readonly PropertyInfo<string> NameProperty = RP<string>(p => p.Name, StringsBiz.Name);

    /// <summary>
    /// Public entry point for reparenting; it delegates to the private command.
    /// </summary>
    public static void UpdateParentGenericObjectId(Guid id, Guid newParentGenericObjectId)
    {
      CommandUpdateParentGenericObjectId.Execute(id, newParentGenericObjectId);      
    }
  }
}
