using System;
using System.Linq;
using System.Threading.Tasks;
using Csla;
using Csla.Data.EntityFrameworkCore;
using Dravidor.Business;
using Dravidor.Business.Csla;
using CommonStrings = Dravidor.Business.StringsBiz;
using Dravidor.Cooperative.DalEf;
using Dravidor.Data;
using Dravidor.Data.Ef;

namespace Dravidor.Cooperative.Business
{
  /// <summary>
  /// W1100 Categorical Data Type (read only list).<br />
  /// This is a generated base class of <see cref="CategoricalDataTypeList"/> business object.
  /// </summary>
  /// <remarks>
  /// The items of this collection are <see cref="CategoricalDataTypeInfo"/> business objects.
  /// </remarks>
  [Serializable]
  public class CategoricalDataTypeList : ReadOnlyListBaseHasId<CategoricalDataTypeList, CategoricalDataTypeInfo>
  {
    #region Factory Methods

    public CategoricalDataTypeInfo GetCategoricalDataTypeInfo(Guid id)
    {
      // A linear search. Returns null when the id is absent.
      foreach (CategoricalDataTypeInfo categoricalDataTypeInfo in this)
      {
        if (categoricalDataTypeInfo.Id == id)
          return categoricalDataTypeInfo;
      }
      return null;
    }

    /// <summary>
    /// Called when child has been inserted or updated.
    /// </summary>
    public void OnCategoricalDataTypeSaved(CategoricalDataType categoricalDataType)
    {
      CategoricalDataTypeInfo item = null;
      foreach (CategoricalDataTypeInfo categoricalDataTypeInfo in this)
      {
        if (categoricalDataTypeInfo.Id == categoricalDataType.Id)
        {
          item = categoricalDataTypeInfo;
          break;
        }
      }
      // An object saved for the first time is appended at the end, which does not keep the Name
      // order used by the fetch.
      if (item == null)
      {
        item = DataPortal.FetchChild<CategoricalDataTypeInfo>(categoricalDataType.Id, categoricalDataType.Name);
        // The list is read-only to callers, so it is unlocked only around the single Add.
        IsReadOnly = false;
        Add(item);
        IsReadOnly = true;
      }
      item.OnObjectSaved(categoricalDataType);
    }

    /// <summary>
    /// Factory method. Loads a <see cref="CategoricalDataTypeList"/> collection.
    /// </summary>
    /// <returns>A reference to the fetched <see cref="CategoricalDataTypeList"/> collection.</returns>
    public static CategoricalDataTypeList GetList()
    {
      return GetList(false);
    }

    /// <summary>
    /// Factory method. Loads a <see cref="CategoricalDataTypeList"/> collection.
    /// </summary>
    /// <returns>A reference to the fetched <see cref="CategoricalDataTypeList"/> collection.</returns>
    public static CategoricalDataTypeList GetList(bool includeNone)
    {
      return DataPortal.Fetch<CategoricalDataTypeList>(includeNone);
    }

    public static async Task<CategoricalDataTypeList> GetListAsync(bool includeNone)
    {
      return await DataPortal.FetchAsync<CategoricalDataTypeList>(includeNone);
    }

    #endregion

    #region Data Access

    /// <summary>
    /// Loads a <see cref="CategoricalDataTypeList"/> collection from the database.
    /// </summary>
    private void DataPortal_Fetch(bool includeNone)
    {
      // List events are suppressed during the bulk load and turned back on after it, even if
      // nothing was added.
      RaiseListChangedEvents = false;
      using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
      {
        IsReadOnly = false;
        if (includeNone)
        {
          // The "none" entry uses Guid.Empty as its id and always comes first, before the rows
          // sorted by name.
          CategoricalDataTypeInfo item = DataPortal.FetchChild<CategoricalDataTypeInfo>(Guid.Empty, CommonStrings.NoneBrackets);
          Add(item);
        }
        var result = from c in ctx.DbContext.CategoricalDataTypes orderby c.Name select new {c.Id, c.Name};
        foreach (var info in result)
        {
          CategoricalDataTypeInfo item = DataPortal.FetchChild<CategoricalDataTypeInfo>(info.Id, info.Name);
          Add(item);
        }
        IsReadOnly = true;
      }
      RaiseListChangedEvents = true;
    }

    #endregion // Data Access

  }
}
