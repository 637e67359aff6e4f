/*
 * Holds the editable collection of PropertyType children, loaded sorted by name and saved as one
 * unit. DataPortal_Fetch wraps each entity in a child object through PropertyType.GetPropertyType.
 * DataPortal_Update opens a shared context inside a transaction scope, and Child_Update then has
 * each child insert, update or delete itself. New items come from AddNewCore, and lookups by id or
 * name scan the loaded items.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Csla;
using Csla.Data;
using Csla.Data.EntityFrameworkCore;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;

namespace Dravidor.Cooperative.Business
{
  [Serializable]
  public class PropertyTypes : CoreBusinessListBase<PropertyTypes, PropertyType>, IHasId
  {
    /// <summary>
    /// The whole list reports this one fixed id through IHasId, not the id of any child.
    /// </summary>
    static readonly Guid ID = new Guid("6ad3b9f5-0270-4343-bea5-a11ee07bc7b4");

    #region Variables and Properties

    protected override bool CheckRulesOnInsertRemoveOrSetItemIfRaiseListChangedEvents { get { return true; } }

    #endregion

    #region Defaults Validations

    /// <summary>
    /// Runs when a bound control adds a row: the new child gets a fresh id and a rule check in
    /// Child_Create, then joins the list.
    /// </summary>
    protected override object AddNewCore()
    {
      var propertyType = PropertyType.NewPropertyType();
      Add(propertyType);
      return propertyType;
    }

    #endregion

    #region Parent Methods

    public PropertyType GetPropertyType(Guid id)
    {
      foreach (PropertyType child in this)
        if (child.Id == id)
          return child;
      return null;
    }

    /// <summary>
    /// Exact, case-sensitive match on Name, which SetData trims only on save; the first match is
    /// returned, and null means none.
    /// </summary>
    public PropertyType GetPropertyType(string name)
    {
      foreach (PropertyType child in this)
        if (child.Name == name)
          return child;
      return null;
    }

    #endregion

    #region Interface Implementation

    Guid IHasId.Id { get { return ID; } }

    #endregion

    #region ToString implementation

    public override string ToString()
    {
      return StringsScb.PropertyTypes;
    }

    #endregion

    #region Factory Methods

    public static PropertyTypes GetPropertyTypes()
    {
      return DataPortal.Fetch<PropertyTypes>();
    }

    public static async Task<PropertyTypes> GetPropertyTypesAsync()
    {
      return await DataPortal.FetchAsync<PropertyTypes>();
    }

    #endregion

    #region Data Access

    public PropertyTypes()
    { /* Required by Child Data Portal */ }

    void DataPortal_Fetch()
    {
      RaiseListChangedEvents = false;
      using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
      {
        // Sorting by name here gives the same order as PropertyTypeList.
        foreach (DalEf.PropertyType dal in ctx.DbContext.PropertyTypes.OrderBy(p => p.Name))
        {
          var obj = PropertyType.GetPropertyType(dal);
          Add(obj);
        }
      }

      RaiseListChangedEvents = true;
    }

    [Transactional(TransactionalTypes.TransactionScope)]
    protected override void DataPortal_Update()
    {
      // The manager opened here stays open while Child_Update runs, so each child's GetManager
      // call reuses its context. The TransactionScope then commits all inserts, updates and
      // deletes together or none of them.
      using (DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
      {
        Child_Update();
      }
    }

    #endregion

  }
}
