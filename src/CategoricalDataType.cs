using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Csla;
using Csla.Core;
using Csla.Data.EntityFrameworkCore;
using Csla.Rules;
using CommonStrings = Dravidor.Business.StringsBiz;
using Dravidor.Cooperative.DalEf;
using Dravidor.Data;
using Dravidor.Data.Ef;
using Csla.Rules.CommonRules;

namespace Dravidor.Cooperative.Business
{
  /// <summary>
  /// W1100 Categorical Data Type.<br />
  /// This is a generated base class of <see cref="CategoricalDataType"/> business object.
  /// </summary>
  [Serializable]
  public class CategoricalDataType : CoreBusinessBase<CategoricalDataType>, IHasId
  {
    #region Business Properties

    #region Id Property

    /// <summary>
    /// Maintains metadata about <see cref="Id"/> property.
    /// </summary>
    public static readonly PropertyInfo<Guid> IdProperty = RP<Guid>(p => p.Id, CommonStrings.Id);

    /// <summary>
    /// Assigned once in DataPortal_Create or DataPortal_Fetch and never changed, so it also serves
    /// as the key of the static cache.
    /// </summary>
    private Guid m_id;

    /// <summary>
    /// Round-trips the stored LastChanged value: it is copied back into the entity before
    /// AttachAsModified and refreshed after each save.
    /// </summary>
    private DateTime m_lastChanged;

    /// <summary>
    /// Gets the Id.
    /// </summary>
    /// <value>The Id.</value>
    [DataObjectField(true,true)]
    public Guid Id
    {
      get { return GetProperty(IdProperty, m_id); }
    }

    #endregion

    #region Name Property

    /// <summary>
    /// Maintains metadata about <see cref="Name"/> property.
    /// </summary>
    public static readonly PropertyInfo<string> NameProperty = RP<string>(p => p.Name, CommonStrings.Name);
    private string m_name = string.Empty;
    /// <summary>
    /// Gets or sets the Name.
    /// </summary>
    /// <value>The Name.</value>
    [Required]
    [StringLength(50)]
    public string Name
    {
      get { return GetProperty(NameProperty, m_name); }
      set { SetProperty(NameProperty, ref m_name, value); }
    }

    #endregion

    #region IsFlags Property

    /// <summary>
    /// Maintains metadata about <see cref="IsFlags"/> property.
    /// </summary>
    public static readonly PropertyInfo<bool> IsFlagsProperty = RP<bool>(p => p.IsFlags, StringsScb.Flags);
    private bool m_isFlags = false;
    /// <summary>
    /// Gets or sets the IsFlags.
    /// </summary>
    /// <value>The IsFlags.</value>
    public bool IsFlags
    {
      get { return GetProperty(IsFlagsProperty, m_isFlags); }
      set { SetProperty(IsFlagsProperty, ref m_isFlags, value); }
    }

    /// <summary>
    /// Runs only when IsFlags becomes true. Turning it off leaves the existing codes as they are.
    /// </summary>
    private void OnIsFlagsChanged()
    {
      if (m_isFlags)
        Values.SetItemCodeFlags();
    }

    #region ToValue

    /// <summary>
    /// Turns a stored code into display text. For a flags type every entry whose bit is set is
    /// joined with ", ". For example, with entries 1 = "A", 2 = "B" and 4 = "C", code 5 gives "A,
    /// C". Entries come in list order, which follows Code ascending after a fetch.
    /// </summary>
    public string ToValue(long code)
    {
      // For a plain type, an exact match is required and an unknown code gives an empty string.
      if (!m_isFlags)
        return GetValue(code);

      List<string> slValues = new List<string>();
      // A code of zero, or a code that matches no set bit, gives an empty string rather than null.
      foreach (CategoricalDataTypeValue catDataTypeValue in Values)
      {
        if (code.IsFlagged(catDataTypeValue.Code))
          slValues.Add(catDataTypeValue.Value);
      }
      return string.Join(", ", slValues.ToArray());
    }

    /// <summary>
    /// Returns the first entry whose Code equals the argument. If several entries share a code,
    /// only the first is used.
    /// </summary>
    private string GetValue(long code)
    {
      foreach (CategoricalDataTypeValue categoricalDataTypeValue in Values)
      {
        if (categoricalDataTypeValue.Code == code)
          return categoricalDataTypeValue.Value;
      }
      return string.Empty;
    }

    #endregion

    #region NewObject

    /// <summary>
    /// Gets an string indicating the name of the entity
    /// when a new item is created.
    /// </summary>
    public static string NewCategoricalDataTypeName
    {
      get { return string.Format(CommonStrings.NewObject, StringsScb.CategoricalDataType.ToLower()); }
    }

    #endregion

    /// <summary>
    /// IsFlags is handled here instead of in its setter, so the check runs after the base class has
    /// finished its change processing.
    /// </summary>
    protected override void OnPropertyChanged(IPropertyInfo propertyInfo)
    {
      base.OnPropertyChanged(propertyInfo);

      if (ReferenceEquals(propertyInfo, IsFlagsProperty))
        OnIsFlagsChanged();
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>
    /// A string that represents the current object.
    /// </returns>
    public override string ToString()
    {
      // Trim guards against names made only of spaces being shown as a name.
      string name = m_name.Trim();
      if (name != string.Empty)
        return name;
      // An unnamed new object shows a "new ..." caption. An unnamed saved object falls back to the
      // type's singular name.
      if (IsNew)
        return NewCategoricalDataTypeName;
      return StringsScb.CategoricalDataType;
    }

    #endregion

    #region Values

    /// <summary>
    /// Maintains metadata about <see cref="Values"/> property.
    /// </summary>
    public static readonly PropertyInfo<CategoricalDataTypeValues> ValuesProperty = RegisterProperty<CategoricalDataTypeValues>(p => p.Values, CommonStrings.Values, RelationshipTypes.LazyLoad);

    /// <summary>
    /// Gets or sets the Values.
    /// </summary>
    /// <value>The Values.</value>
    /// <remarks>When removing a row, be sure to call MarkForDeletion().</remarks>
    public CategoricalDataTypeValues Values
    {
      // Loaded lazily. A new object gets an empty list on first access, while a fetch fills it up
      // front.
      get { return LazyGetProperty(ValuesProperty, CategoricalDataTypeValues.NewCategoricalDataTypeValues); }
    }

    #endregion

    #endregion

    #region Business Methods

    /// <summary>
    /// Shared by all callers and guarded by a lock on the dictionary itself. Entries stay until
    /// InvalidateCache is called, so a save elsewhere goes unseen until then.
    /// </summary>
    static Dictionary<Guid, CategoricalDataType> s_cache = new Dictionary<Guid, CategoricalDataType>();

    /// <summary>
    /// Loads on a miss and keeps the instance. Every caller gets the same shared object, so editing
    /// it changes what other callers see.
    /// </summary>
    public static CategoricalDataType GetCachedCategoricalDataType(Guid id)
    {
      lock (s_cache)
      {
        CategoricalDataType categoricalDataType;
        if (s_cache.TryGetValue(id, out categoricalDataType))
          return categoricalDataType;

        // The fetch runs inside the lock, so concurrent misses wait for each other and the same id
        // is never fetched twice at once. A fetch that throws caches nothing.
        categoricalDataType = GetCategoricalDataType(id);

        s_cache[categoricalDataType.Id] = categoricalDataType;
        return categoricalDataType;
      }
    }

    /// <summary>
    /// Invalidates the cache.
    /// </summary>
    /// <param name="id">The id.</param>
    public static void InvalidateCache(Guid id)
    {
      lock (s_cache)
      {
        s_cache.Remove(id);
      }
    }

    /// <summary>
    /// Invalidates the cache.
    /// </summary>
    public static void InvalidateCache()
    {
      lock (s_cache)
      {
        s_cache.Clear();
      }
    }

    #region AddBusinessRules

    protected override void AddBusinessRules()
    {
      base.AddBusinessRules();
    }

    #endregion

    #region Factory Methods

    /// <summary>
    /// Factory method. Creates a new <see cref="CategoricalDataType"/> object.
    /// </summary>
    /// <returns>A reference to the created <see cref="CategoricalDataType"/> object.</returns>
    public static CategoricalDataType NewCategoricalDataType()
    {
      return DataPortal.Create<CategoricalDataType>();
    }

    /// <summary>
    /// Factory method. Loads a <see cref="CategoricalDataType"/> object, based on given parameters.
    /// </summary>
    /// <param name="id">The Id parameter of the CategoricalDataType to fetch.</param>
    /// <returns>A reference to the fetched <see cref="CategoricalDataType"/> object.</returns>
    public static CategoricalDataType GetCategoricalDataType(Guid id)
    {
      return DataPortal.Fetch<CategoricalDataType>(id);
    }

    public static async Task<CategoricalDataType> GetCategoricalDataTypeAsync(Guid id)
    {
      return await DataPortal.FetchAsync<CategoricalDataType>(id);
    }

    /// <summary>
    /// Factory 
    /// method. Deletes a <see cref="CategoricalDataType"/> object, based on given parameters.
    /// </summary>
    /// <param name="id">The Id of the CategoricalDataType to delete.</param>
    public static void DeleteCategoricalDataType(Guid id)
    {
      DataPortal.Delete<CategoricalDataType>(id);
    }

    public static async Task DeleteCategoricalDataTypeAsync(Guid id)
    {
      await DataPortal.DeleteAsync<CategoricalDataType>(id);
    }

    #endregion

    #region Data Access

    /// <summary>
    /// Loads default values for the <see cref="CategoricalDataType"/> object properties.
    /// </summary>
    [RunLocal]
    protected override void DataPortal_Create()
    {
      m_id = Guid.NewGuid();
      // Runs the rules at once, so a new object with an empty Name is already invalid.
      BusinessRules.CheckRules();
    }

    /// <summary>
    /// Loads a <see cref="CategoricalDataType"/> object, based on given parameters.
    /// </summary>
    /// <param name="id">The Id of the CategoricalDataType to fetch.</param>
    private void DataPortal_Fetch(Guid id)
    {
      using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
      {
        EfDbContext database = ctx.DbContext;
        // Single throws when the id does not exist. Missing ids therefore surface as a data portal
        // exception, not a null.
        DalEf.CategoricalDataType data = database.CategoricalDataTypes.Single(c => c.Id == id);
        m_id = data.Id;
        m_name = data.Name;
        m_isFlags = data.IsFlags;
        m_lastChanged = data.LastChanged;
        // Values are ordered by Code, which fixes the order ToValue uses when it joins flag texts.
        var arr = (from v in data.CategoricalDataTypeValues orderby v.Code select v).ToArray();
        LoadProperty(ValuesProperty, CategoricalDataTypeValues.GetCategoricalDataTypeValues(arr));
      }
    }

    /// <summary>
    /// Inserts a new <see cref="CategoricalDataType"/> object in the database.
    /// </summary>
    [Transactional(TransactionalTypes.TransactionScope)]
    protected override void DataPortal_Insert()
    {
      using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
      {
        EfDbContext database = ctx.DbContext;
        DalEf.CategoricalDataType data = new DalEf.CategoricalDataType();
        SetData(data);
        database.CategoricalDataTypes.Add(data);
        // This save must come before UpdateChildren, because the child rows reference the parent's
        // Id.
        database.SaveChanges();

        // Picks up the LastChanged value the save produced, so the next update sends the current
        // one.
        m_lastChanged = data.LastChanged;
        UpdateChildren();
      }
    }

    /// <summary>
    /// Updates in the database all changes made to the <see cref="CategoricalDataType"/> object.
    /// </summary>
    [Transactional(TransactionalTypes.TransactionScope)]
    protected override void DataPortal_Update()
    {
      using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
      {
        // A change confined to Values skips the parent row and saves only the children.
        if (IsSelfDirty)
        {
          EfDbContext database = ctx.DbContext;
          DalEf.CategoricalDataType data = new DalEf.CategoricalDataType();
          SetData(data);
          // The stored LastChanged is sent with the attached entity, as loaded or last saved.
          data.LastChanged = m_lastChanged;

          database.AttachAsModified(data);
          database.SaveChanges();

          m_lastChanged = data.LastChanged;
        }
        // Runs even when the parent itself is unchanged, so that edits to Values alone still get
        // saved.
        UpdateChildren();
      }
    }

    private void SetData(DalEf.CategoricalDataType data)
    {
      data.Id = m_id;
      // Trims the field too, so the object matches what was stored.
      data.Name = m_name = m_name.Trim();
      data.IsFlags = m_isFlags;
    }

    private void UpdateChildren()
    {
      // The child list is saved only if it was ever loaded. An untouched lazy list causes no child
      // save.
      if (FieldManager.FieldExists(ValuesProperty))
        DataPortal.UpdateChild(ReadProperty(ValuesProperty), this);
    }

    /// <summary>
    /// Self deletes the <see cref="CategoricalDataType"/> object from database.
    /// </summary>
    [Transactional(TransactionalTypes.TransactionScope)]
    protected override void DataPortal_DeleteSelf()
    {
      DataPortal_Delete(m_id);
    }

    /// <summary>
    /// Deletes the <see cref="CategoricalDataType"/> object from database.
    /// </summary>
    /// <param name="id">The data Id.</param>
    [Transactional(TransactionalTypes.TransactionScope)]
    private void DataPortal_Delete(Guid id)
    {
      using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
      {
        // Only the parent row is deleted by key. Nothing here removes the Values rows.
        ctx.DbContext.DeleteByPK<DalEf.CategoricalDataType>(id);
      }
    }

    #endregion // Data Access

    #endregion // Business Methods

    #region Common Methods

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <param name="id">The Id.</param>
    /// <returns></returns>
    public static string GetName(Guid id)
    {
      // Goes to the database each time and returns null for an unknown id, without using the
      // cache.
      return CommandGetName.Execute(id);
    }

    #endregion

    #region Nested Classes

    [Serializable]
    private class CommandGetName : CslaCommandBase<CommandGetName>
    {
      public static string Execute(Guid id)
      {
        CommandGetName command = new CommandGetName(id);
        command = DataPortal.Execute(command);
        return command.Result;
      }

      #region Properties

      public Guid Id { get; private set; }
      public string Result { get; private set; }

      #endregion

      #region Server-side code

      private void Create(Guid id)
      {
        Id = id;
      }

      private CommandGetName(Guid id)
      {
        Create(id);
      }

      /// <summary>
      /// Public parameterless constructor kept alongside the private one that sets Id.
      /// </summary>
      public CommandGetName()
      {
      }

      protected override void DataPortal_Execute()
      {
        using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
        {
          var result = from p in ctx.DbContext.CategoricalDataTypes where p.Id == Id select p.Name;
          // FirstOrDefault gives null when no row matches.
          Result = result.FirstOrDefault();
        }
      }
      #endregion

    }

    #endregion // Nested Classes

    #region Info

    /// <summary>
    /// Gets the human-readable name for the object type.
    /// </summary>
    protected override string FriendlyNameSingular
    {
      get { return StringsScb.CategoricalDataType; }
    }

    protected override string FriendlyNamePlural
    {
      get { return StringsScb.CategoricalDataTypes; }
    }

    #endregion

  }
}
