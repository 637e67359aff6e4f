using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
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
using Validation = Csla.Rules.CommonRules;

namespace Dravidor.Cooperative.Business
{
  /// <summary>
  /// W1101 Categoricall Data Type Value.<br />
  /// This is a generated base class of <see cref="CategoricalDataTypeValue"/> business object.
  /// </summary>
  /// <remarks>
  /// This class is a child of <see cref="CategoricalDataType"/> collection.
  /// </remarks>
  [Serializable]
  public class CategoricalDataTypeValue : CoreBusinessBase<CategoricalDataTypeValue>
  {
    #region Business Properties

    #region Id Property

    public static readonly PropertyInfo<Guid> IdProperty = RP<Guid>(p => p.Id, CommonStrings.Id);

    private Guid m_id;

    private DateTime m_lastChanged;

    /// <summary>
    /// Gets the Id.
    /// </summary>
    /// <value>The Id.</value>
    [DataObjectField(true, true)]
    public Guid Id
    {
      get { return GetProperty(IdProperty, m_id); }
    }

    #endregion

    #region CategoricalDataTypeId Property

    /// <summary>
    /// Maintains metadata about <see cref="CategoricalDataTypeId"/> property.
    /// </summary>
    public static readonly PropertyInfo<Guid> CategoricalDataTypeIdProperty = RP<Guid>(p => p.CategoricalDataTypeId, StringsScb.CategoricalDataType);

    private Guid m_categoricalDataTypeId;
    /// <summary>
    /// Gets the Categorical Data Type.
    /// </summary>
    /// <value>The Categorical Data Type.</value>
    public Guid CategoricalDataTypeId
    {
      get { return GetProperty(CategoricalDataTypeIdProperty, m_categoricalDataTypeId); }
    }

    #endregion

    public CategoricalDataTypeValues CategoricalDataTypeValues
    {
      // Null while the value is not in a CategoricalDataTypeValues list.
      get { return Parent as CategoricalDataTypeValues; }
    }

    public CategoricalDataType CategoricalDataType
    {
      get
      {
        CategoricalDataTypeValues parent = CategoricalDataTypeValues;
        if (parent != null)
          return parent.CategoricalDataType;
        return null;
      }
    }

    #region Code Property

    /// <summary>
    /// Maintains metadata about <see cref="Code"/> property.
    /// </summary>
    public static readonly PropertyInfo<long> CodeProperty = RP<long>(p => p.Code, CommonStrings.Code);
    private long m_code;
    /// <summary>
    /// Gets or sets the Code.
    /// </summary>
    /// <value>The Code.</value>
    public long Code
    {
      get { return GetProperty(CodeProperty, m_code); }
      set { SetProperty(CodeProperty, ref m_code, value); }
    }

    #endregion

    #region CanEditCode Property

    /// <summary>
    /// Maintains metadata about <see cref="CanEditCode"/> property.
    /// </summary>
    public static readonly PropertyInfo<bool> CanEditCodeProperty = RP<bool>(p => p.CanEditCode);
    /// <summary>
    /// Gets whether the Code can be edited.
    /// </summary>
    /// <value>The CanEditCode.</value>
    public bool CanEditCode
    {
      // Codes can be edited only while the parent type is not flags. A value with no parent stays
      // editable.
      get
      {
        CategoricalDataType cdt = CategoricalDataType;
        if (cdt == null)
          return true;
        return !cdt.IsFlags;
      }
    }

    /// <summary>
    /// Raised so bound controls re-read CanEditCode after the parent's IsFlags changes.
    /// </summary>
    internal void OnCanEditCodeChanged()
    {
      OnPropertyChanged(CanEditCodeProperty);
    }

    #endregion

    #region Value Property

    /// <summary>
    /// Maintains metadata about <see cref="Value"/> property.
    /// </summary>
    public static readonly PropertyInfo<string> ValueProperty = RP<string>(p => p.Value, CommonStrings.Value);
    /// <summary>
    /// Starts as null on Child_Create, so SetData would throw on Trim if Value was never set.
    /// </summary>
    private string m_value;
    /// <summary>
    /// Gets or sets the Value.
    /// </summary>
    /// <value>The Value.</value>
    [Required]
    [StringLength(50)]
    public string Value
    {
      get { return GetProperty(ValueProperty, m_value); }
      set { SetProperty(ValueProperty, ref m_value, value); }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>
    /// A string that represents the current object.
    /// </returns>
    public override string ToString()
    {
      return Value;
    }

    #endregion

    #region AddBusinessRules

    protected override void AddBusinessRules()
    {
      base.AddBusinessRules();
      BusinessRules.AddRule(new UniqueValueRule<long>(CodeProperty));
      // Keeps the texts distinct, so the joined flag text in ToValue cannot show the same word
      // twice.
      BusinessRules.AddRule(new UniqueValueRule<string>(ValueProperty));
    }

    #endregion

    #endregion

    #region Factory Methods

    /// <summary>
    /// Factory method. Creates a new <see cref="CategoricalDataTypeValue"/> collection.
    /// </summary>
    /// <returns>A reference to the created <see cref="CategoricalDataTypeValue"/> collection.</returns>
    internal static CategoricalDataTypeValue NewCategoricalDataTypeValue()
    {
      return DataPortal.CreateChild<CategoricalDataTypeValue>();
    }

    /// <summary>
    /// Factory method. Loads a <see cref="CategoricalDataTypeValue"/> object from the given Data.
    /// </summary>
    /// <param name="data">The Data.</param>
    /// <returns>A reference to the fetched <see cref="CategoricalDataTypeValue"/> object.</returns>
    internal static CategoricalDataTypeValue GetCategoricalDataTypeValue(DalEf.CategoricalDataTypeValue data)
    {
      return DataPortal.FetchChild<CategoricalDataTypeValue>(data);
    }

    #endregion

    #region Data Access

    /// <summary>
    /// Loads default values for the <see cref="CategoricalDataTypeValue"/> object properties.
    /// </summary>
    [RunLocal]
    protected override void Child_Create()
    {
      m_id = Guid.NewGuid();
      // Checks the rules right away, so a new blank value is invalid until Value is set.
      BusinessRules.CheckRules();
    }

    /// <summary>
    /// Loads a <see cref="CategoricalDataTypeValue"/> object from the given DALDataRow.
    /// </summary>
    /// <param name="data">The data.</param>
    private void Child_Fetch(DalEf.CategoricalDataTypeValue data)
    {
      m_id = data.Id;
      m_categoricalDataTypeId = data.CategoricalDataTypeId;
      m_code = data.Code;
      m_value = data.Value;
      m_lastChanged = data.LastChanged;
    }

    /// <summary>
    /// Inserts a new <see cref="CategoricalDataTypeValue"/> object in the database.
    /// </summary>
    /// <param name="categoricalDataType">The parent object.</param>
    private void Child_Insert(CategoricalDataType categoricalDataType)
    {
      // The parent's Id is taken at insert time. The parent row must already be saved, which the
      // parent's insert ensures by saving first.
      m_categoricalDataTypeId = categoricalDataType.Id;
      using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
      {
        EfDbContext database = ctx.DbContext;
        DalEf.CategoricalDataTypeValue data = new DalEf.CategoricalDataTypeValue();
        SetData(data);
        database.CategoricalDataTypeValues.Add(data);
        database.SaveChanges();
        m_lastChanged = data.LastChanged;
      }
    }

    /// <summary>
    /// Updates in the database all changes made to the <see cref="CategoricalDataTypeValue"/> object.
    /// </summary>
    /// <param name="categoricalDataType">The parent object.</param>
    private void Child_Update(CategoricalDataType categoricalDataType)
    {
      // Skips the database when only the parent changed. Insert and delete are handled by the
      // list, not here.
      if (IsSelfDirty)
      {
        using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
        {
          EfDbContext database = ctx.DbContext;
          DalEf.CategoricalDataTypeValue data = new DalEf.CategoricalDataTypeValue();
          SetData(data);
          // Sends the last known LastChanged value with the attached entity.
          data.LastChanged = m_lastChanged;
          database.AttachAsModified(data);
          database.SaveChanges();
          m_lastChanged = data.LastChanged;
        }
      }
    }

    private void SetData(DalEf.CategoricalDataTypeValue data)
    {
      data.Id = m_id;
      data.CategoricalDataTypeId = m_categoricalDataTypeId;
      data.Code = m_code;
      // Stores trimmed text and keeps the field in step with the stored value.
      data.Value = m_value = m_value.Trim();
    }

    /// <summary>
    /// Self deletes the <see cref="CategoricalDataTypeValue"/> object from database.
    /// </summary>
    private void Child_DeleteSelf()
    {
      using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
      {
        ctx.DbContext.DeleteByPK<DalEf.CategoricalDataTypeValue>(m_id);
      }
    }

    #endregion // Data Access

    #region Info

    /// <summary>
    /// Gets the human-readable name for the object type.
    /// </summary>
    protected override string FriendlyNameSingular
    {
      get { return CommonStrings.Value; }
    }

    protected override string FriendlyNamePlural
    {
      get { return CommonStrings.Values; }
    }

    #endregion

  }
}
